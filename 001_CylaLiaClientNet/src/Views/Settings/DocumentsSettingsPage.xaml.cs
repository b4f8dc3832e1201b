/*
 * Settings view that builds its view model, shares it through Splat's locator and binds to it.
 */
using CylaLia.Client.Net.ViewModels;
using NLog;
using Splat;

namespace CylaLia.Client.Net.Views.Settings;

public partial class DocumentsSettingsPage : ContentView
{
    private DocumentsSettingsPageViewModel ViewModel;
    public DocumentsSettingsPage()
	{
		InitializeComponent();
        ViewModel = new DocumentsSettingsPageViewModel();
        // Resolving this type through Locator returns this page's instance.
        Locator.CurrentMutable.RegisterLazySingleton(() => ViewModel, typeof(DocumentsSettingsPageViewModel));
        BindingContext = ViewModel;
    }
}
