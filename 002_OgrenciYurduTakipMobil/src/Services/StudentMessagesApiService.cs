/*
 * Covers a student's direct messages through the shared authenticated client: listing them,
 * opening one, marking it read, replying, clearing read ones and counting unread. The list and
 * detail calls deserialize straight into view models. Writes return only whether the status was
 * 2xx.
 */
using OgrenciYurduTakipMobil.ViewModels;
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class StudentMessagesApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public StudentMessagesApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    public async Task<List<StudentDirectMessageCardViewModel>> GetMyMessagesAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<List<StudentDirectMessageCardViewModel>>("api/student/messages"))!;

    /// <summary>
    /// The nullable task is returned as is, so a null body reaches the caller as null.
    /// </summary>
    public Task<StudentDirectMessageDetailViewModel?> GetDetailAsync(int messageId) =>
        _apiClient.Client.GetFromJsonAsync<StudentDirectMessageDetailViewModel>($"api/student/messages/{messageId}");

    /// <summary>
    /// POST with no body; the message id in the path is all the server receives.
    /// </summary>
    public async Task<bool> MarkReadAsync(int messageId) =>
        (await _apiClient.Client.PostAsync($"api/student/messages/{messageId}/read", null)).IsSuccessStatusCode;

    /// <summary>One reply per message; it also marks the message read.</summary>
    public async Task<bool> ReplyAsync(int messageId, string text) =>
        (await _apiClient.Client.PostAsJsonAsync($"api/student/messages/{messageId}/reply", new { text })).IsSuccessStatusCode;

    /// <summary>Deletes the messages already read.</summary>
    public async Task<bool> DeleteResolvedAsync() =>
        (await _apiClient.Client.DeleteAsync("api/student/messages/resolved")).IsSuccessStatusCode;

    public Task<int> GetUnreadCountAsync() =>
        _apiClient.Client.GetFromJsonAsync<int>("api/student/messages/unread-count");
}
