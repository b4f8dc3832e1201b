using OgrenciYurduTakipMobil.Pages;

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
    /// The window opens on LoginPage, resolved from the service provider as the 401 redirect in
    /// AuthenticatedApiClient does.
    /// </summary>
    protected override Window CreateWindow(IActivationState? activationState) =>
        new((LoginPage)_serviceProvider.GetService(typeof(LoginPage))!);
}
