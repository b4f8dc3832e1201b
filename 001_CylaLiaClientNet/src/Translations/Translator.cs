/*
 * Looks up display text for keys in a per-language resource embedded in the assembly, and falls
 * back to the key itself. CurrentTranslator builds one shared instance on first access. It fixes
 * that instance's language from GetCurrentLanguage and derives the resource name from it. The
 * first Translate call then runs LoadLanguage, which fills the key-to-text dictionary.
 * ResetTranslator drops the instance so the next access picks up the language again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.UI.AppDescription;
using Splat;

namespace CylaLia.Client.Net.Translations;

public sealed class Translator
{
    private static readonly NLog.Logger log = NLog.LogManager.GetLogger("Translator");
    private static object _lock = new();
    /// <summary>
    /// Key-to-text map, null until LoadLanguage runs; Translate makes sure that happens through the
    /// Loaded check.
    /// </summary>
    Dictionary<string, string> _translations;
    private static Translator _translator;

    internal Translator()
    {
        Loaded = false;
    }

    public string CurrentLanguage { get; set; }
    public string CurrentLanguageFile { get; set; }
    public bool Loaded { get; private set; }

    /// <summary>
    /// Returns the key unchanged when it is missing or maps to empty text, so "Save" with no entry
    /// in the file shows as "Save".
    /// </summary>
    public string Translate(string key)
    {
        if (!Loaded)
        {
            LoadLanguage();
        }

        if (_translations.ContainsKey(key))
        {
            if (string.IsNullOrEmpty(_translations[key]))
            {
                return key;
            }

            return _translations[key];
        }

        return key;
    }

    public void LoadLanguage()
    {
        var assembly = typeof(Translator).GetTypeInfo().Assembly;

        _translations = new Dictionary<string, string>();
        // Loaded is set before reading, so a missing or unreadable resource is not retried on
        // later Translate calls; lookups then fall back to keys.
        this.Loaded = true;

        Encoding encoding = Encoding.UTF8;

        try
        {
            Stream stream = assembly.GetManifestResourceStream(CurrentLanguageFile);

            if (stream == null)
            {
                log.Info($"Translation file not found {CurrentLanguageFile}");
                return;
            }
            else
            {


                using (StreamReader reader = new StreamReader(stream, encoding))
                {
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        if (!string.IsNullOrEmpty(line))
                        {
                            // Each line is key=value, with optional quotes around each side, so
                            // the line "Save"="Zapisz" stores Save -> Zapisz. Only the text
                            // between the first and second '=' becomes the value, and a repeated
                            // key keeps its last line. A line without '=' throws on linePair[1];
                            // the catch below logs it, and the entries read before that line stay.
                            var linePair = line.Trim().Split('=');
                            _translations[linePair[0].Trim('"')] = linePair[1].Trim('"');
                        }
                    }
                } // End Using stream

            } // End If Stream !Is Nothing
        }
        catch (Exception ex)
        {
            log.Error(ex, $"Error reading translation file {CurrentLanguageFile}");
        }
    }

    public static string GetCurrentLanguage()
    {
        // When a CT_Application is registered with the Splat locator, the language comes from
        // WMSSettings, or "en" when none is registered. Otherwise the current culture name is cut
        // to two letters, so "pl-PL" gives "pl".
        if (Locator.Current.GetService<CT_Application>() != null)
        {
            WMSSettings service = Locator.Current.GetService<WMSSettings>();
            if (service == null)
            {
                return "en";
            }

            return service.TwoLetterISOLanguageName;
        }

        var language = CultureInfo.CurrentCulture.Name;
        if (!string.IsNullOrEmpty(language) && language.Length > 2)
        {
            language = language.Substring(0, 2); //just take a 2 letters code
        }

        return language;
    }

    public static Translator CurrentTranslator
    {
        get
        {
            if (_translator == null)
            {
                lock (_lock)
                {
                    _translator = new Translator();

                    _translator.CurrentLanguage = Translator.GetCurrentLanguage();

                    // The resource name is built from the language code, for example "pl" gives
                    // CylaLia.Client.Net.Resources.Translations.pl.translations.
                    _translator.CurrentLanguageFile =
                        $"CylaLia.Client.Net.Resources.Translations.{_translator.CurrentLanguage}.translations";
                }
            }
            return _translator;
        }
    }

    /// <summary>
    /// The next CurrentTranslator access builds a fresh instance, which reloads the file for the
    /// language in effect at that time.
    /// </summary>
    public static void ResetTranslator()
    {
        _translator = null;
    }
}
