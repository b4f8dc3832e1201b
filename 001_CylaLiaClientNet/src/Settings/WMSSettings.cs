/*
 * Holds WMS client options as settable properties and works out the client version string,
 * preferring a stored override and otherwise combining the MAUI app version with the configured
 * build number.
 */
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Views.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Splat;
using System;
using Microsoft.Maui.ApplicationModel;
using CylaLia.Client.Net.Translations;

namespace CylaLia.Client.Net.Settings
{
    public class WMSSettings : IWMSSettting
    {
        public WMSSettings()
        {
            this.ChoosePrinterEachTimeNewUserLogin = false;
        }
        public bool ChoosePrinterEachTimeNewUserLogin { get; set; }
        public string WeightScaleServiceAdress { get; set; }
        public bool WeightScaleAutoComplete { get; set; }
        public bool TrialTerminalLicense { get; set; }
        public bool TrialPluginLicencse { get; set; }
        public int DayLeftTerminalLicense { get; set; }
        public int DayLeftPluginLicencse { get; set; }
        public string TwoLetterISOLanguageName { get; set; }
        public string OpenTelemetryEndpointAddress { get; set; }
        /// <summary>
        /// When the printer has to be chosen at each login, the saved printer name is cleared so no
        /// earlier printer stays selected.
        /// </summary>
        public void LoadSettingOnClient()
        {
            if (ChoosePrinterEachTimeNewUserLogin)
            {
                SettingsManager.SetConfigAppSettingsValue("PrinterName", "");
            }

        }

        public static string GetClientVersion()
        {
            var versionFromSettings = SettingsManager.GetConfigAppSettingsValue("OverrideClientVersion");
            if (!string.IsNullOrEmpty(versionFromSettings))
            {
                return versionFromSettings;
            }

            var buildNumber = CylaLia.Client.Net.Settings.AppSettingsManager.Instance.AppSettings.BuildNumber;
            var currentVersion = Microsoft.Maui.ApplicationModel.VersionTracking.CurrentVersion;
            var versionList = currentVersion.Split(".");
            if (versionList.Length == 4)
            {
                currentVersion = $"{versionList[0]}.{versionList[1]}.{versionList[2]}.{buildNumber}";
            }
            return currentVersion;
        }
    }
}
