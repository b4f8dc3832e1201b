/*
 * Reads the public student count through the shared authenticated client. GetFromJsonAsync's task
 * is returned directly, so a null body stays null for the caller.
 */
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class PublicStatsApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public PublicStatsApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>Needs no login: the login page shows it.</summary>
    public Task<PublicStudentCountDto?> GetStudentCountAsync() =>
        _apiClient.Client.GetFromJsonAsync<PublicStudentCountDto>("api/public/student-count");
}
