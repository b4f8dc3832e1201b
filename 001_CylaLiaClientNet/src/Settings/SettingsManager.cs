/*
 * Wraps MAUI Preferences as a typed key/value settings store with fallbacks for missing or
 * mistyped values, seeds default options, validates a server URL and returns scanner control
 * codes. Getters check ContainsKey first, so absent keys yield fixed sentinels: empty string, -1
 * or false. The integer and boolean getters retry by reading the stored value as text and parsing
 * it, because SetDefaultOptions and SetConfigAppSettingsValue store numbers and flags as strings.
 */
using CylaLia.Client.Net.Translations;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;

namespace CylaLia.Client.Net.Settings
{
    internal class SettingsManager
    {
        /// <summary>
        /// Defaults used when the scanner keys are absent; they match the strings that
        /// SetDefaultOptions seeds.
        /// </summary>
        private static readonly int DEFAULT_SCANNER_PREFIX = 2;
        private static readonly int DEFAULT_SCANNER_SUFFIX = 3;
        private static readonly int DEFAULT_SCANNER_GROUP_SEPARATOR = 29;
        public static void RemoveConfigAppSettingsValue(string key)
        {
            if (Microsoft.Maui.Storage.Preferences.ContainsKey(key))
                Microsoft.Maui.Storage.Preferences.Remove(key);
        }

        public static string GetConfigAppSettingsValue(string key)
        {
            string value = string.Empty;

            if (Microsoft.Maui.Storage.Preferences.ContainsKey(key))
                value = Microsoft.Maui.Storage.Preferences.Get(key, string.Empty);

            return value;
        }

        public static int GetConfigAppSettingsIntValue(string key)
        {
            // -1 is the not-found sentinel, which the scanner getters replace with their defaults,
            // so a stored -1 cannot be told apart from a missing key.
            int value = -1;

            if (Microsoft.Maui.Storage.Preferences.ContainsKey(key))
            {
                try
                {
                    value = Microsoft.Maui.Storage.Preferences.Get(key, -1);
                }
                catch (Exception)
                {
                    // When the typed read throws, the value is read as text and parsed; e.g. "29"
                    // gives 29, while unparsable text yields 0, not -1, because TryParse writes 0
                    // on failure.
                    Int32.TryParse(Microsoft.Maui.Storage.Preferences.Get(key, string.Empty), out value);
                }
            }

            return value;
        }

        public static bool GetConfigAppSettingsBoolValue(string key)
        {
            bool value = false;

            if (Microsoft.Maui.Storage.Preferences.ContainsKey(key))
            {
                try
                {
                    value = Microsoft.Maui.Storage.Preferences.Get(key, false);
                }
                catch (Exception)
                {
                    // The same text fallback applies to booleans: "true" in any letter case
                    // parses, and anything else leaves false.
                    string valueStr = Microsoft.Maui.Storage.Preferences.Get(key, string.Empty);
                    if (!string.IsNullOrEmpty(valueStr))
                        Boolean.TryParse(valueStr, out value);
                }
            }

            return value;
        }

        /// <summary>
        /// True for any saved value, including an empty string.
        /// </summary>
        public static bool IsConfigAppSettingsSaved(string key)
        {
            return Microsoft.Maui.Storage.Preferences.ContainsKey(key);
        }

        public static void SetConfigAppSettingsValue(string key, string value)
        {
            Microsoft.Maui.Storage.Preferences.Set(key, value);
        }

        public static void SetConfigAppSettingsIntValue(string key, int value)
        {
            Microsoft.Maui.Storage.Preferences.Set(key, value);
        }

        public static void SetConfigAppSettingsBoolValue(string key, bool value)
        {
            Microsoft.Maui.Storage.Preferences.Set(key, value);
        }

        /// <summary>
        /// Checks only that the address is non-empty and parses as an absolute URI; failure
        /// messages come back translated through the current translator.
        /// </summary>
        public static bool IsServerAddressValid(string serverAddress, out string msg)
        {
            msg = string.Empty;
            if (string.IsNullOrEmpty(serverAddress))
            {
                msg = Translator.CurrentTranslator.Translate("URL cannot be empty");
                return false;
            }

            Uri uri = null;
            if (!Uri.TryCreate(serverAddress, UriKind.Absolute, out uri))
            {
                msg = Translator.CurrentTranslator.Translate("Incorrect URL format");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes each default only when its key has never been saved, so earlier user choices
        /// survive; values are stored as strings, which is why the typed getters need their parse
        /// fallback.
        /// </summary>
        public static void SetDefaultOptions()
        {
            if (!IsConfigAppSettingsSaved("ShowWarehousesForGRPO"))
                SetConfigAppSettingsValue("ShowWarehousesForGRPO", "true");
            if (!IsConfigAppSettingsSaved("ShowWarehousesForGoodsReceipt"))
                SetConfigAppSettingsValue("ShowWarehousesForGoodsReceipt", "true");
            if (!IsConfigAppSettingsSaved("ShowWarehousesForST"))
                SetConfigAppSettingsValue("ShowWarehousesForST", "true");
            if (!IsConfigAppSettingsSaved("ShowWarehousesForSTDestination"))
                SetConfigAppSettingsValue("ShowWarehousesForSTDestination", "true");
            if (!IsConfigAppSettingsSaved("ShowWarehousesForDelivery"))
                SetConfigAppSettingsValue("ShowWarehousesForDelivery", "true");
            if (!IsConfigAppSettingsSaved("ShowWarehousesForGoodsIssue"))
                SetConfigAppSettingsValue("ShowWarehousesForGoodsIssue", "true");
            if (!IsConfigAppSettingsSaved("ShowWarehousesForProductionReceipt"))
                SetConfigAppSettingsValue("ShowWarehousesForProductionReceipt", "true");
            if (!IsConfigAppSettingsSaved("ShowWarehousesForSUPickAndPack"))
                SetConfigAppSettingsValue("ShowWarehousesForSUPickAndPack", "true");
            if (!IsConfigAppSettingsSaved("ShowWarehousesForSUPickAndPack"))
                SetConfigAppSettingsValue("ShowWarehousesForSUPickAndPack", "true");
            if (!IsConfigAppSettingsSaved("ShowWarehousesForSUPickAndPack"))
                SetConfigAppSettingsValue("ShowWarehousesForSUPickAndPack", "true");
            if (!IsConfigAppSettingsSaved("ScannerPrefix"))
                SetConfigAppSettingsValue("ScannerPrefix", "2");
            // The key is spelled ScannerSufix both here and in GetScannerSuffix, so the two must
            // change together.
            if (!IsConfigAppSettingsSaved("ScannerSufix"))
                SetConfigAppSettingsValue("ScannerSufix", "3");
            if (!IsConfigAppSettingsSaved("ScannerGroupSeparator"))
                SetConfigAppSettingsValue("ScannerGroupSeparator", "29");
        }


        /// <summary>
        /// Each scanner getter returns the stored code, or its default when the int getter reports
        /// -1; e.g. no ScannerGroupSeparator key gives -1 and then 29.
        /// </summary>
        public static int GetScannerPrefix()
        {
            var scannerPrefix = GetConfigAppSettingsIntValue("ScannerPrefix");
            if (scannerPrefix == -1) scannerPrefix = DEFAULT_SCANNER_PREFIX;
            return scannerPrefix;
        }

        public static int GetScannerSuffix()
        {
            var scannerSuffix = GetConfigAppSettingsIntValue("ScannerSufix");
            if (scannerSuffix == -1) scannerSuffix = DEFAULT_SCANNER_SUFFIX;
            return scannerSuffix;
        }

        public static int GetScannerGroupSeparator()
        {
            var scannerGroupSep = GetConfigAppSettingsIntValue("ScannerGroupSeparator");
            if (scannerGroupSep == -1) scannerGroupSep = DEFAULT_SCANNER_GROUP_SEPARATOR;
            return scannerGroupSep;
        }
    }
}
