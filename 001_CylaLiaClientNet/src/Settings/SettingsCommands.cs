/*
 * Saves or discards the settings pages and then pops the settings page, with view models and
 * INavigation resolved from the Splat service locator.
 */
using CylaLia.Client.Net.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Splat;
using System;
using System.Threading.Tasks;

namespace CylaLia.Client.Net.Settings
{
    public static class SettingsCommands
    {
        public static async Task SaveAll()
        {
            var Navigation = Splat.Locator.Current.GetService<Microsoft.Maui.Controls.INavigation>();
            // Starts true so that a missing general settings view model does not block saving the
            // other pages.
            bool res = true;
            var GeneralSettings = Splat.Locator.Current.GetService<GeneralSettingsPageViewModel>();
            if (GeneralSettings != null)
            {
                res = await GeneralSettings.Save();
            }
            // A failed general save stops everything: the other pages are not saved and the page
            // stays open.
            if (!res)
                return;

            var DocumentsSettings = Splat.Locator.Current.GetService<DocumentsSettingsPageViewModel>();
            if (DocumentsSettings != null)
            {
                DocumentsSettings.Save();
            }
            var ScannerSettings = Splat.Locator.Current.GetService<ScannerSettingsPageViewModel>();
            if (ScannerSettings != null)
            {
                ScannerSettings.Save();
            }
            // PopAsync is marshalled to the main thread because MAUI navigation has to run on the
            // UI thread.
            await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
        }

        public static async System.Threading.Tasks.Task Cancel()
        {
            var Navigation = Splat.Locator.Current.GetService<Microsoft.Maui.Controls.INavigation>();
            await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => Navigation.PopAsync());
        }
    }
}
