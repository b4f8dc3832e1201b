using OgrenciYurduTakipMobil.Pages;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Part002.Tests;

public class StartTests
{
    /// <summary>The program starts through its own MauiProgram and App and shows the login page.</summary>
    [Fact]
    public void Starts_on_the_login_page()
    {
        using var host = MauiHost.Host.Start("002");

        Assert.IsType<LoginPage>(host.CurrentPage);
        var screen = host.Screen();
        Assert.Contains("Kullanıcı adı", screen);
        Assert.Contains("Şifre", screen);
        Assert.Contains("Beni hatırla", screen);
        Assert.Contains("Giriş yap", screen);
    }
}
