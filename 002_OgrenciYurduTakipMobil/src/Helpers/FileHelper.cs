using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.Helpers;

public static class FileHelper
{
    /// <summary>
    /// A server path ("/uploads/a.jpg") becomes a full address on the API host; a full address stays
    /// as it is; blank gives null.
    /// </summary>
    public static string? ResolveToApi(string? path) =>
        string.IsNullOrWhiteSpace(path) ? null : new Uri(new Uri(ApiSettings.BaseUrl), path).ToString();
}
