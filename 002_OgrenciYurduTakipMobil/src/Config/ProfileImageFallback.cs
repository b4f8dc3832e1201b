using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.Config;

public static class ProfileImageFallback
{
    /// <summary>
    /// A server-relative path becomes a URL on the server; without a path there is no image (null),
    /// and the view shows the name instead.
    /// </summary>
    public static string? Resolve(string? path, string fullName) =>
        string.IsNullOrWhiteSpace(path) ? null
        : path.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? path
        : ApiSettings.BaseUrl + path.TrimStart('/');
}
