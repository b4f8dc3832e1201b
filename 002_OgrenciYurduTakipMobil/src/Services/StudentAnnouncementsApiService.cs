/*
 * Serves the student's announcement feed, seen marks, survey votes and unread count through the
 * shared authenticated client. Reads throw on a non-success status, and writes return whether it
 * was 2xx.
 */
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class StudentAnnouncementsApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public StudentAnnouncementsApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    public async Task<StudentFeedDto> GetFeedAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<StudentFeedDto>("api/student/announcements/feed"))!;

    /// <summary>Marks every active announcement seen by the signed-in student.</summary>
    public async Task<bool> MarkSeenAsync(StudentAnnouncementsSeenRequestDto request) =>
        (await _apiClient.Client.PostAsJsonAsync("api/student/announcements/seen", request)).IsSuccessStatusCode;

    /// <summary>False when the survey has ended or the student has already voted.</summary>
    public async Task<bool> VoteAsync(StudentSurveyVoteRequestDto request) =>
        (await _apiClient.Client.PostAsJsonAsync("api/student/surveys/vote", request)).IsSuccessStatusCode;

    /// <summary>
    /// The body is a bare JSON number; a body that is not a number makes the deserializer throw.
    /// The task is passed through without awaiting.
    /// </summary>
    public Task<int> GetUnreadCountAsync() =>
        _apiClient.Client.GetFromJsonAsync<int>("api/student/announcements/unread-count");
}
