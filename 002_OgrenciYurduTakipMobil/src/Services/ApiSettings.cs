namespace OgrenciYurduTakipMobil.Services;

/// <summary>
/// Both addresses end in a slash, so relative request paths are appended to the base and do not
/// replace its last segment.
/// </summary>
public static class ApiSettings
{
    private const string DevelopmentBaseUrl = "http://localhost:5149/";
    private const string ProductionBaseUrl = "https://backend.example/";

    /// <summary>
    /// Sunucu tabanı. Geliştirme sürümü de <see cref="ProductionBaseUrl"/> hedefliyor; the
    /// environment variable OGRENCI_YURDU_API_URL points it elsewhere (a local stand-in server).
    /// </summary>
    public static string BaseUrl => Environment.GetEnvironmentVariable("OGRENCI_YURDU_API_URL") is { Length: > 0 } url
        ? url.TrimEnd('/') + "/"
        : ProductionBaseUrl;
}
