using CylaLia.Client.Net.Views;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Part001.Tests;

public class StartTests
{
    /// <summary>The program starts through its own MauiProgram and App and shows the login page.</summary>
    [Fact]
    public void Starts_on_the_login_page()
    {
        using var host = MauiHost.Host.Start("001", Directory.CreateTempSubdirectory().FullName);

        Assert.IsType<LoginPage>(host.CurrentPage);
        var screen = host.Screen();
        Assert.Contains("Username", screen);
        Assert.Contains("Password", screen);
        Assert.Contains("[Log in]", screen);
    }
}
