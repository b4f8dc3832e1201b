/*
 * Lists the signed-in student's laundry uses and reports a new one through the shared
 * authenticated client.
 */
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class StudentLaundryApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public StudentLaundryApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// Same path as ReportUsageAsync: a GET lists the uses, and a POST with no body records one.
    /// </summary>
    public async Task<List<LaundryUsageRecordDto>> GetMyUsageAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<List<LaundryUsageRecordDto>>("api/student/laundry"))!;

    /// <summary>Records one use; its price is added to the student's laundry debt.</summary>
    public async Task<bool> ReportUsageAsync() =>
        (await _apiClient.Client.PostAsync("api/student/laundry", null)).IsSuccessStatusCode;
}
