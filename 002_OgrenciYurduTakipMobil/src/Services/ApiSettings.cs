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
    /// Sunucu tabanı. Geliştirme sürümü de <see cref="ProductionBaseUrl"/> hedefliyor.
    /// </summary>
    public static string BaseUrl => ProductionBaseUrl;
}
