/*
 * Calls the student profile endpoints through the shared AuthenticatedApiClient.Client, so each
 * request carries the session's bearer token and gets its 401 handling. Reads and updates are
 * JSON. The photo goes up as multipart form data, and the response is mapped into an
 * UploadProfilePhotoResult.
 */
using Microsoft.Extensions.Logging;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Resources.Strings;
using System.Net.Http.Json;
using System.Text.Json;

namespace OgrenciYurduTakipMobil.Services;

public class StudentApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public StudentApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// GetFromJsonAsync throws on a non-success status and yields null for a JSON null body.
    /// </summary>
    public Task<StudentProfileDto?> GetProfileAsync() =>
        _apiClient.Client.GetFromJsonAsync<StudentProfileDto>("api/student/profile");

    /// <summary>The server takes the student's own fields from it; name and room stay as they are.</summary>
    public async Task<bool> UpdateOwnProfileAsync(StudentProfileDto profile) =>
        (await _apiClient.Client.PutAsJsonAsync("api/student/profile", profile)).IsSuccessStatusCode;

    public async Task<UploadProfilePhotoResult> UploadOwnPhotoAsync(Stream content, string fileName, string contentType)
    {
        var file = new StreamContent(content);
        file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
        // Sends the stream in a form field named "file". Disposing the form also disposes the
        // stream content and the stream under it.
        using var form = new MultipartFormDataContent { { file, "file", fileName } };
        using var response = await _apiClient.Client.PostAsync("api/student/profile/photo", form);
        // A failed status returns the reason phrase as the message without reading the body.
        if (!response.IsSuccessStatusCode)
            return new UploadProfilePhotoResult { Success = false, Message = response.ReasonPhrase };
        var uploaded = await response.Content.ReadFromJsonAsync<UploadOwnPhotoResponse>();
        return new UploadProfilePhotoResult { Success = true, ImagePath = uploaded?.ProfileImagePath };
    }

    private sealed class UploadOwnPhotoResponse
    {
        public string? ProfileImagePath { get; set; }
    }
}
