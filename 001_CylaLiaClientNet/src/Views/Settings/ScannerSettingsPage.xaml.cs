/*
 * Settings view that builds its own view model, shares it through Splat's locator and binds to it.
 */
using CylaLia.Client.Net.ViewModels;
using Splat;
namespace CylaLia.Client.Net.Views.Settings;


public partial class ScannerSettingsPage : ContentView
{  
    private ScannerSettingsPageViewModel ViewModel;
    public ScannerSettingsPage()
    {
        InitializeComponent();
        ViewModel = new ScannerSettingsPageViewModel();
        // Lookups through Splat then get the same instance this page binds to.
        Locator.CurrentMutable.RegisterLazySingleton(() => ViewModel, typeof(ScannerSettingsPageViewModel));
        BindingContext = ViewModel;
    }

 


}
