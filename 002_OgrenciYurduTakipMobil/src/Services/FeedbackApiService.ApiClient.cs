/*
 * Keeps the shared authenticated client injected through its constructor; the class declares no
 * requests.
 */
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class FeedbackApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public FeedbackApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }
}
