using OgrenciYurduTakipMobil.ViewModels;
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

/// <summary>
/// Keeps its AuthenticatedApiClient in a readonly field, assigned only during construction.
/// </summary>
public class AdminMessagesApiService
{
    /// <summary>
    /// Readonly, so this reference cannot be replaced after construction.
    /// </summary>
    private readonly AuthenticatedApiClient _apiClient;

    public AdminMessagesApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>Read and reply notices of the messages sent to students.</summary>
    public async Task<List<AdminMessageNotificationCardViewModel>> GetNotificationsAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<List<AdminMessageNotificationCardViewModel>>("api/admin/messages/notifications"))!;

    /// <summary>By name, student number or room; a blank term lists every student.</summary>
    public async Task<List<AdminStudentSearchCardViewModel>> SearchStudentsAsync(string term) =>
        (await _apiClient.Client.GetFromJsonAsync<List<AdminStudentSearchCardViewModel>>($"api/admin/messages/students?term={Uri.EscapeDataString(term ?? "")}"))!;

    public async Task<bool> SendMessageAsync(int studentUserId, string content) =>
        (await _apiClient.Client.PostAsJsonAsync("api/admin/messages", new { studentUserId, content })).IsSuccessStatusCode;

    /// <summary>The messages sent to one student, newest first, with their read and reply state.</summary>
    public async Task<List<AdminMessageNotificationCardViewModel>> GetHistoryAsync(int studentUserId) =>
        (await _apiClient.Client.GetFromJsonAsync<List<AdminMessageNotificationCardViewModel>>($"api/admin/messages/history/{studentUserId}"))!;

    public async Task<bool> ClearNotificationsAsync() =>
        (await _apiClient.Client.DeleteAsync("api/admin/messages/notifications")).IsSuccessStatusCode;
}
