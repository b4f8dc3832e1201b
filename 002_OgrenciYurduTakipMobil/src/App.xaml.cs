using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil;

public partial class App : Application
{
    private readonly IServiceProvider _serviceProvider;

    public App(IServiceProvider serviceProvider)
    {
        InitializeComponent();
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// A session remembered from the last run opens its role's shell; otherwise the window opens on
    /// LoginPage, resolved from the service provider as the 401 redirect in AuthenticatedApiClient does.
    /// </summary>
    protected override Window CreateWindow(IActivationState? activationState)
    {
        var session = (UserSessionService)_serviceProvider.GetService(typeof(UserSessionService))!;
        return new(session.RestoreSession()
            ? LoginPageViewModel.ShellFor(session.Role, _serviceProvider)
            : (LoginPage)_serviceProvider.GetService(typeof(LoginPage))!);
    }
}
