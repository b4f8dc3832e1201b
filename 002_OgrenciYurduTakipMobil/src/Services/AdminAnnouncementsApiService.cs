/*
 * Wraps the admin announcement and survey endpoints over the shared authenticated client, one
 * request per method. Reads deserialize JSON and throw on a non-success status. Writes return only
 * whether the status was 2xx, so a refused request is just false. Announcement create and update
 * send a multipart body built by Form, while surveys go as JSON.
 */
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class AdminAnnouncementsApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public AdminAnnouncementsApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// GetFromJsonAsync throws HttpRequestException on a non-success status, unlike the
    /// bool-returning writes below.
    /// </summary>
    public async Task<AdminAnnouncementsPageDto> GetPageAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<AdminAnnouncementsPageDto>("api/admin/announcements"))!;

    /// <summary>False past the active-announcement limit.</summary>
    public async Task<bool> CreateAnnouncementAsync(AdminAnnouncementUpsertRequestDto request) =>
        (await _apiClient.Client.PostAsync("api/admin/announcements", Form(request))).IsSuccessStatusCode;

    public async Task<bool> UpdateAnnouncementAsync(int id, AdminAnnouncementUpsertRequestDto request) =>
        (await _apiClient.Client.PutAsync($"api/admin/announcements/{id}", Form(request))).IsSuccessStatusCode;

    /// <summary>
    /// The flag is written into the path and no body is sent; an interpolated bool gives True or
    /// False.
    /// </summary>
    public async Task<bool> SetActiveAsync(int id, bool isActive) =>
        (await _apiClient.Client.PutAsync($"api/admin/announcements/{id}/active/{isActive}", null)).IsSuccessStatusCode;

    public async Task<bool> DeleteAnnouncementAsync(int id) =>
        (await _apiClient.Client.DeleteAsync($"api/admin/announcements/{id}")).IsSuccessStatusCode;

    /// <summary>False past the active-survey limit, or without 2 to 4 options.</summary>
    public async Task<bool> CreateSurveyAsync(AdminSurveyCreateRequestDto request) =>
        (await _apiClient.Client.PostAsJsonAsync("api/admin/surveys", request)).IsSuccessStatusCode;

    public async Task<bool> DeleteSurveyAsync(int id) =>
        (await _apiClient.Client.DeleteAsync($"api/admin/surveys/{id}")).IsSuccessStatusCode;

    /// <summary>Multipart, so a picked local image goes with the text; otherwise the template path.</summary>
    private static MultipartFormDataContent Form(AdminAnnouncementUpsertRequestDto request)
    {
        // IsActive goes as lowercase text and a null template path as an empty string, so all four
        // text fields are always present.
        var form = new MultipartFormDataContent
        {
            { new StringContent(request.Title), "title" },
            { new StringContent(request.Content), "content" },
            { new StringContent(request.IsActive ? "true" : "false"), "isActive" },
            { new StringContent(request.SelectedTemplatePath ?? ""), "selectedTemplatePath" },
        };
        // Only a non-blank local path adds the image part, named by the file's own name; a missing
        // file makes File.OpenRead throw before any request is made.
        if (!string.IsNullOrWhiteSpace(request.LocalImagePath))
            form.Add(new StreamContent(File.OpenRead(request.LocalImagePath)), "image", Path.GetFileName(request.LocalImagePath));
        return form;
    }
}
