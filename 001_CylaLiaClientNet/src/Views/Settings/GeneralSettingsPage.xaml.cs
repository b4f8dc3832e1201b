/*
 * Builds the settings page, registers its new view model with Splat's locator and binds the page
 * to that same instance.
 */
using CylaLia.Client.Net.ViewModels;
using Splat;

namespace CylaLia.Client.Net.Views.Settings;

public partial class GeneralSettingsPage
{
    GeneralSettingsPageViewModel ViewModel;

    public GeneralSettingsPage()
    {
        InitializeComponent();
        InitConnectSettings();
    }

    private void InitConnectSettings()
    {
        ViewModel = new GeneralSettingsPageViewModel();

        // Lookups of this type resolve to the instance this page binds to.
        Locator.CurrentMutable
            .RegisterLazySingleton(() => ViewModel, typeof(GeneralSettingsPageViewModel));

        BindingContext = ViewModel;
    }
}
