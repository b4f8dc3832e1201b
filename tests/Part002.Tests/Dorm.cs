using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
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

    /// <summary>Logs in on the login page (ticking "Beni hatırla" first if asked).</summary>
    public static string LogIn(this MauiHost.Host host, string user, string password, bool remember = false)
    {
        host.Run("type Kullanıcı " + user);
        host.Run("type Şifre " + password);
        if (remember)
            host.Run("tap \"Beni hatırla\"");
        host.Run("tap \"Giriş yap\"");
        return host.Run("wait");
    }

    /// <summary>Logs in on the login page, then taps a button of the shell it lands in (a home button or an admin tab).</summary>
    public static string Open(this MauiHost.Host host, string user, string password, string button)
    {
        host.LogIn(user, password);
        host.Run("tap \"" + button + "\"");
        return host.Run("wait");
    }

    /// <summary>Signs in through the services, to act as the other side while a page stays open.</summary>
    public static LoginResultDto As(this MauiHost.Host host, string user, string password)
    {
        var login = host.Service<AuthApiService>().LoginAsync(user, password).GetAwaiter().GetResult()!;
        host.Service<UserSessionService>().SetSession(login.UserId, login.FullName, login.Role, login.Token, false);
        return login;
    }

    public static T Service<T>(this MauiHost.Host host) where T : notnull => host.Services.GetRequiredService<T>();

    public static T Vm<T>(this MauiHost.Host host) => (T)host.CurrentPage.BindingContext;
}
