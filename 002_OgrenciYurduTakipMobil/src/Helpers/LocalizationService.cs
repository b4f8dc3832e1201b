namespace OgrenciYurduTakipMobil.Helpers;

/// <summary>
/// Arayüz dili. Two-letter code; the app starts in Turkish.
/// </summary>
public static class LocalizationService
{
    public static string CurrentLanguage { get; private set; } = "tr";
}
