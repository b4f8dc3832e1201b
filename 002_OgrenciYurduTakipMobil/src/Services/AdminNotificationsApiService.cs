/*
 * Reads the admin notifications page and deletes one notification at a time through the shared
 * authenticated client. The read throws on a non-success status, and the delete reports success as
 * a bool.
 */
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class AdminNotificationsApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public AdminNotificationsApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    public async Task<AdminNotificationsPageApiDto> GetAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<AdminNotificationsPageApiDto>("api/admin/notifications"))!;

    public async Task<bool> DeleteAsync(int id) =>
        (await _apiClient.Client.DeleteAsync($"api/admin/notifications/{id}")).IsSuccessStatusCode;
}
