/*
 * Serves both sides of complaints through the shared authenticated client: a student lists and
 * files their own, and the admin lists everyone's.
 */
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class ComplaintApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public ComplaintApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    public async Task<List<ComplaintItemDto>> GetMyComplaintsAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<List<ComplaintItemDto>>("api/student/complaints"))!;

    /// <summary>
    /// Sub-category and description may be null and are then sent as JSON nulls; only the 2xx check
    /// is returned.
    /// </summary>
    public async Task<bool> CreateComplaintAsync(string category, string? subCategory, string? description) =>
        (await _apiClient.Client.PostAsJsonAsync("api/student/complaints", new { category, subCategory, description })).IsSuccessStatusCode;

    /// <summary>Every student's complaints, for the admin.</summary>
    public async Task<List<ComplaintItemDto>> GetAllComplaintsAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<List<ComplaintItemDto>>("api/admin/complaints"))!;
}
