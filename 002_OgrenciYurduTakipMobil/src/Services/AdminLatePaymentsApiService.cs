/*
 * Calls the admin late-payment endpoints for one student through the shared authenticated client.
 * The list read throws on a non-success status, while create, update and delete return only
 * whether the status was 2xx.
 */
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class AdminLatePaymentsApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public AdminLatePaymentsApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// The student is picked by profile id in the query string, not by the user id that the admin
    /// user endpoints take.
    /// </summary>
    public async Task<List<LatePaymentItemDto>> GetByStudentAsync(int studentProfileId) =>
        (await _apiClient.Client.GetFromJsonAsync<List<LatePaymentItemDto>>($"api/admin/late-payments?studentProfileId={studentProfileId}"))!;

    /// <summary>False for an amount of zero or less.</summary>
    public async Task<bool> CreateAsync(LatePaymentCreateDto request) =>
        (await _apiClient.Client.PostAsJsonAsync("api/admin/late-payments", request)).IsSuccessStatusCode;

    public async Task<bool> UpdateAsync(int id, LatePaymentCreateDto request) =>
        (await _apiClient.Client.PutAsJsonAsync($"api/admin/late-payments/{id}", request)).IsSuccessStatusCode;

    public async Task<bool> DeleteAsync(int id) =>
        (await _apiClient.Client.DeleteAsync($"api/admin/late-payments/{id}")).IsSuccessStatusCode;
}
