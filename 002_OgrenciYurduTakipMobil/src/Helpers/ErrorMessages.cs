namespace OgrenciYurduTakipMobil.Helpers;

/// <summary>
/// Texts of the complaint categories and messages, in the current language (from AppResources).
/// </summary>
public static class ErrorMessages
{
    public static string Get(string key) => LocalizationService.GetString(key);
}
