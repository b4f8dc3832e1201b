using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CylaLia.Client.Net.Views.Settings;
using CylaLia.Client.Net.ViewModels;
using Splat;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Alerts;
using System.Text.Json;
using CylaLia.Client.Net.Services;
using CommunityToolkit.Maui.Views;

namespace CylaLia.Client.Net.Views.Settings
{
	public partial class OptionsPageNew : ContentPage
    {
        /// <summary>
        /// Settings page hosting the general, documents, scanner and logs tabs; all layout and tab
        /// styling live in the XAML.
        /// </summary>
        public OptionsPageNew()
        {
            // Tabs register their view model when first shown; those of an earlier visit would
            // otherwise be saved again by SettingsCommands.SaveAll.
            Locator.CurrentMutable.UnregisterAll<GeneralSettingsPageViewModel>();
            Locator.CurrentMutable.UnregisterAll<DocumentsSettingsPageViewModel>();
            Locator.CurrentMutable.UnregisterAll<ScannerSettingsPageViewModel>();
			// Builds the TabView from XAML.
			InitializeComponent();
        }
    }

}
