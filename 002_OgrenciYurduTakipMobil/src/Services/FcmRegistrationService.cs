using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Plugin.Firebase.CloudMessaging;

namespace OgrenciYurduTakipMobil.Services;

/// <summary>
/// FCM (Firebase Cloud Messaging) cihaz token'ını backend'e gönderir.
/// </summary>
public class FcmRegistrationService
{
    private readonly AuthenticatedApiClient _apiClient;
    private readonly UserSessionService _sessionService;
    private readonly ILogger<FcmRegistrationService> _logger;

    /// <summary>
    /// Not readonly and starts null until first assigned.
    /// </summary>
    private string? _lastRegisteredToken;
    /// <summary>
    /// Starts false, so each new instance begins with no listener flag set.
    /// </summary>
    private bool _tokenListenerAttached;

    public FcmRegistrationService(AuthenticatedApiClient apiClient, UserSessionService sessionService,
        ILogger<FcmRegistrationService> logger)
    {
        _apiClient = apiClient;
        _sessionService = sessionService;
        _logger = logger;
    }

    /// <summary>
    /// Sends this device's token to the backend after login, once per token. A failure is logged and
    /// does not stop the login.
    /// </summary>
    public async Task RegisterAsync()
    {
        try
        {
            var token = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();
            if (!_sessionService.IsLoggedIn || token == _lastRegisteredToken)
                return;
            (await _apiClient.Client.PostAsJsonAsync("api/devices", new { token })).EnsureSuccessStatusCode();
            _lastRegisteredToken = token;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "FCM token kaydedilemedi");
        }
    }

    /// <summary>Removes the token from the backend; call it before logout, while the session still holds.</summary>
    public async Task UnregisterAsync()
    {
        if (_lastRegisteredToken is null)
            return;
        try
        {
            await _apiClient.Client.DeleteAsync($"api/devices/{Uri.EscapeDataString(_lastRegisteredToken)}");
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "FCM token silinemedi");
        }
        _lastRegisteredToken = null;
    }
}
