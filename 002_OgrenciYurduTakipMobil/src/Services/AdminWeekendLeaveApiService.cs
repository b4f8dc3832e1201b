using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

/// <summary>
/// Keeps its AuthenticatedApiClient in a readonly field, assigned only during construction.
/// </summary>
public class AdminWeekendLeaveApiService
{
    /// <summary>
    /// Readonly, so this reference cannot be replaced after construction.
    /// </summary>
    private readonly AuthenticatedApiClient _apiClient;

    public AdminWeekendLeaveApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// Every student's leaves, filtered by name or room, destination and state ("active", "upcoming"
    /// or "completed"); blank filters take all. The counters are over all leaves.
    /// </summary>
    public async Task<AdminWeekendLeaveOverviewDto> GetOverviewAsync(string? search = null, string? destination = null, string? state = null) =>
        (await _apiClient.Client.GetFromJsonAsync<AdminWeekendLeaveOverviewDto>(
            $"api/admin/weekend-leave?search={Uri.EscapeDataString(search ?? "")}&destination={Uri.EscapeDataString(destination ?? "")}&state={Uri.EscapeDataString(state ?? "")}"))!;

    public async Task<bool> DeleteAsync(int id) =>
        (await _apiClient.Client.DeleteAsync($"api/admin/weekend-leave/{id}")).IsSuccessStatusCode;
}
