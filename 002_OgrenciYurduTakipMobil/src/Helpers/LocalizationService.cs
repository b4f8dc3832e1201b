using System.Globalization;

namespace OgrenciYurduTakipMobil.Helpers;

/// <summary>
/// Arayüz dili. Two-letter code; the app starts in Turkish.
/// </summary>
public static class LocalizationService
{
    public static string CurrentLanguage { get; private set; } = Apply("tr");

    /// <summary>
    /// The text in the current language; a missing key comes back as the key itself.
    /// </summary>
    public static string GetString(string key) => LocalizationResourceManager.Instance[key];

    /// <summary>
    /// Switches to "tr" or "en": resource lookups (AppResources included) use it from now on, and
    /// every Translate binding is refreshed.
    /// </summary>
    public static void SetLanguage(string language) => CurrentLanguage = Apply(language);

    private static string Apply(string language)
    {
        LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(language));
        return language;
    }
}
