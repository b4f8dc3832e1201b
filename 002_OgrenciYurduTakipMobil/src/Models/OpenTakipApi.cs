using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.Models;

/// <summary>The server address that image paths are appended to.</summary>
public static class OpenTakipApi
{
    public static string BaseUrl => ApiSettings.BaseUrl;
}
