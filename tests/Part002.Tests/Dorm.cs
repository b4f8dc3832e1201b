namespace Part002.Tests;

/// <summary>
/// The DormApi stand-in, started once in-process on a free loopback port; the program is pointed at
/// it through its own setting, the OGRENCI_YURDU_API_URL environment variable.
/// </summary>
static class Dorm
{
    static readonly Lazy<string> Url = new(() =>
    {
        var app = DormServer.Build(["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"]);
        app.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("OGRENCI_YURDU_API_URL", app.Urls.First());
        return app.Urls.First();
    });

    public static MauiHost.Host Start(string? dataFolder = null)
    {
        _ = Url.Value;
        return MauiHost.Host.Start("002", dataFolder);
    }
}
