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
    private string _lastRegisteredToken;
    /// <summary>
    /// Starts false, so each new instance begins with no listener flag set.
    /// </summary>
    private bool _tokenListenerAttached;
}
