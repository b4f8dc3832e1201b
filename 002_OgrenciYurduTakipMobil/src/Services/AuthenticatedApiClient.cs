using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Pages;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace OgrenciYurduTakipMobil.Services;

/// <summary>
/// Tüm öğrenci servislerinin paylaştığı HttpClient. 401 dönen çağrılarda oturum kapatılır ve
/// uygulama giriş ekranına geri döner.
/// </summary>
public class AuthenticatedApiClient(UserSessionService sessionService, IServiceProvider serviceProvider)
{
    private HttpClient? _httpClient;
    private readonly UserSessionService _sessionService = sessionService;
    private readonly IServiceProvider _serviceProvider = serviceProvider;

    /// <summary>
    /// Static, so it is shared by every instance. It is 1 while a logout redirect runs and 0
    /// otherwise, and any concurrent 401 that sees 1 skips the redirect.
    /// </summary>
    private static int _redirectInProgress;

    /// <summary>Oturum açılmış tüm öğrenci servislerine enjekte edilen HttpClient.</summary>
    /// <remarks>Built on first use, with the redirect handler in its pipeline and its base address
    /// at ApiSettings.BaseUrl.</remarks>
    public HttpClient Client => _httpClient ??= new HttpClient(new UnauthorizedRedirectHandler(this) { InnerHandler = new HttpClientHandler() })
    {
        BaseAddress = new Uri(ApiSettings.BaseUrl)
    };

    /// <summary>
    /// Sends the session's bearer token and returns every response unchanged. Only the first 401 received while logged in logs out and
    /// replaces the window's page with LoginPage.
    /// </summary>
    private sealed class UnauthorizedRedirectHandler(AuthenticatedApiClient owner) : DelegatingHandler
    {
        private readonly AuthenticatedApiClient _owner = owner;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The session's token goes with every call; before login there is none.
            if (_owner._sessionService.Token is { Length: > 0 } token)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            var response = await base.SendAsync(request, cancellationToken);

            // The exchange sets the flag and lets exactly one caller through. Others fall straight
            // to returning the response.
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized
                && _owner._sessionService.IsLoggedIn
                && Interlocked.Exchange(ref _redirectInProgress, 1) == 0)
            {
                try
                {
                    await _owner._sessionService.LogoutAsync();
                    // The page swap is posted to the main thread. It is skipped if no LoginPage
                    // resolves from the service provider or no window exists.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (_owner._serviceProvider.GetService(typeof(LoginPage)) is not LoginPage loginPage)
                            return;

                        var window = Application.Current?.Windows.FirstOrDefault();
                        if (window is not null)
                            window.Page = loginPage;
                    });
                }
                finally
                {
                    // The flag is cleared once logout finishes, without waiting for the posted
                    // page swap.
                    Interlocked.Exchange(ref _redirectInProgress, 0);
                }
            }

            return response;
        }
    }
}
