using Microsoft.Extensions.Logging;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Resources.Strings;
using System.Net.Http.Json;
using System.Text.Json;

namespace OgrenciYurduTakipMobil.Services;

public class StudentApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    /// <summary>
    /// Response shape of the photo upload. Only the new profile image path is read from it.
    /// </summary>
    private sealed class UploadOwnPhotoResponse
    {
        public string? ProfileImagePath { get; set; }
    }
}
