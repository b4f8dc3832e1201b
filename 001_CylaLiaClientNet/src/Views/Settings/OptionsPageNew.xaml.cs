using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CylaLia.Client.Net.Views.Settings;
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
			// Builds the TabView from XAML.
			InitializeComponent();
        }
    }

}
