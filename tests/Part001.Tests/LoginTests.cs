using System.Net;
using System.Net.Sockets;
using System.Reflection;
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Exceptions;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Presenters;
using CylaLia.Client.Net.Scanner;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.Views;
using MauiHost;
using Splat;
using Xunit;

namespace Part001.Tests;

/// <summary>The server stand-in, started once in-process on a free loopback port, and the program pointed at it.</summary>
static class Wms
{
    /// <summary>
    /// A static initializer runs Serve once per test process, so every test shares this one server.
    /// </summary>
    public static readonly string Url = Serve();

    static string Serve()
    {
        // Port 0 lets the OS choose a free port, and the logging switch keeps request logs out of
        // the test output.
        var app = WmsServer.Create(["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"]);
        app.StartAsync().GetAwaiter().GetResult();
        // Urls is read after StartAsync so that it holds the real bound port instead of 0.
        return app.Urls.First() + "/";
    }

    /// <summary>A loopback address nothing listens on.</summary>
    public static string Unreachable()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        listener.Stop();
        // The port was free a moment ago and the listener is stopped again, so connections to it
        // are refused.
        return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
    }

    /// <summary>Starts the program as a fresh process would (its singletons empty), its serverAddress setting pointing at the stand-in, or again on the data of an earlier start.</summary>
    public static Host Start(string? address = null, string? data = null)
    {
        const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
        // These singletons would otherwise keep state from an earlier test. CompanyManager's is a
        // property, not a field, so it is reached through GetProperty.
        typeof(ExceptionManager).GetField("_Manager", statics)!.SetValue(null, null);
        typeof(ReloadMainForm).GetField("_manager", statics)!.SetValue(null, null);
        typeof(CompanyManager).GetProperty("_manager", statics)!.SetValue(null, null);
        if (data == null)
        {
            data = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(data, "preferences.json"), "{\"\": {\"serverAddress\": \"" + (address ?? Url) + "\"}}");
        }
        return Host.Start("001", data);
    }

    /// <summary>Runs the commands in turn; returns what the last one printed.</summary>
    public static string Run(this Host host, params string[] commands) => commands.Aggregate("", (_, c) => host.Run(c));

    /// <summary>Logs in on the login page and waits for what follows (the main menu is built in the background).</summary>
    public static string LogIn(this Host host, string user, string password) => host.Run("type #3 " + user, "type #4 " + password, "tap \"Log in\"", "wait");

    /// <summary>Runs the steps on this thread, as a scanner thread would, while the UI thread is busy; then waits.</summary>
    public static void WhileUiBusy(this Host host, Action steps)
    {
        using var busy = new ManualResetEventSlim();
        using var release = new ManualResetEventSlim();
        // The UI thread stays blocked inside this callback until release is set, or for at most 5
        // seconds, while steps run on the calling thread.
        var ui = Task.Run(() => host.OnUiThread(() => { busy.Set(); return release.Wait(5000); }));
        busy.Wait();
        steps();
        release.Set();
        // Waiting for the task, then running wait, lets the UI thread work through everything the
        // steps queued.
        ui.Wait();
        host.Run("wait");
    }

    public static List<Page> Stack(this Host host) => host.OnUiThread(() => host.Window.Page!.Navigation.NavigationStack.ToList());

    public static string User => Locator.Current.GetService<ConnectionUser>()!.UserNameWMS;

    /// <summary>A field of the open workflow's business item.</summary>
    public static object? Field(string name) => Locator.Current.GetService<WorkflowsService>()!.Workflow?.DataBinding.Object.Header.FirstOrDefault(p => p.Name == name)?.Value;
}

public class LoginTests
{
    [Fact]
    public void Chooses_the_company_database()
    {
        using var host = Wms.Start();
        // Multi-tenant: the databases are listed only for the user's login.
        Assert.Contains("please enter your login and password", host.Run("tap MainButton"));
        // For an unknown user the multi-tenant server answers the company list with 204, which the
        // client shows as an empty list.
        host.Run("tap OK", "type #3 alice", "type #4 wrong", "tap MainButton");
        // No database for unknown credentials (204): an empty list, and Cancel.
        Assert.IsType<SelectCompanyPage>(host.CurrentPage);
        Assert.DoesNotContain("WMS_DEMO", host.Screen());
        host.Run("tap ContentButton");
        Assert.IsType<LoginPage>(host.CurrentPage);

        Assert.Contains("North Depot Inc", host.Run("type #4 alice1", "tap MainButton"));
        // Choosing a company must return to the login page and store its database name in
        // Preferences.
        var screen = host.Run("tap North");
        Assert.IsType<LoginPage>(host.CurrentPage);
        Assert.Contains("North Depot Inc", screen);
        Assert.Equal("WMS_NORTH", Preferences.Get("DatabaseName", ""));
        host.Run("tap \"Log in\"");
        Assert.Contains(host.Stack(), p => p is MainPage);
    }

    [Fact]
    public void Logs_in_with_user_and_password()
    {
        using var host = Wms.Start();
        Assert.Contains("Login or password empty", host.Run("tap \"Log in\""));
        host.Run("tap OK");
        // The server's Identify returns this text when no barcode is sent and no user matches.
        Assert.Contains("Invalid user name or password", host.LogIn("alice", "wrong"));
        host.Run("tap OK");
        host.LogIn("alice", "alice1");
        Assert.Contains(host.Stack(), p => p is MainPage);
        Assert.Equal("alice", Wms.User);
    }

    [Fact]
    public void Logs_in_by_scanning_a_login_barcode()
    {
        using var host = Wms.Start();
        // A barcode that matches no user gets the server's barcode-specific error.
        Assert.Contains("Unknown login barcode", host.Run("scan WMSUSER-NOBODY"));
        host.Run("tap OK");
        // A second scan while the first is starting is dropped: one main page.
        var scanner = new ScanReceiver();
        // Both scans arrive while the UI thread is blocked, so the second arrives while the first
        // is still starting, and only one main page may result.
        host.WhileUiBusy(() => { scanner.OnReceive("WMSUSER-BOB"); scanner.OnReceive("WMSUSER-BOB"); });
        Assert.Single(host.Stack(), p => p is MainPage);
        Assert.Equal("bob", Wms.User);
    }

    [Fact]
    public void An_unreachable_server_is_reported()
    {
        using var host = Wms.Start(Wms.Unreachable());
        Assert.Contains("Connection refused", host.Run("type #3 alice", "type #4 alice1", "tap MainButton"));
        Assert.Contains("Connection refused", host.Run("tap OK", "tap \"Log in\""));
        Assert.DoesNotContain(host.Stack(), p => p is MainPage or SelectCompanyPage);
    }

    [Fact]
    public void A_lost_connection_asks_for_login_again_and_another_user_reloads_the_main_page()
    {
        using var host = Wms.Start();
        host.LogIn("alice", "alice1");
        host.Run("tap OK");
        void LoseConnection()
        {
            // Pointing serverAddress at a dead port makes the next request fail, and that failure
            // must bring up the re-login page.
            Preferences.Set("serverAddress", Wms.Unreachable());
            Locator.Current.GetService<ServerConnection>()!.Get(MainPagePresenter.ApplicationDescriptionUrl);
            host.Run("wait");
            Assert.IsType<ReLoginPage>(host.CurrentPage);
            // The real address is restored so that the logins that follow can succeed.
            Preferences.Set("serverAddress", Wms.Url);
        }

        // The same user again: back to the open main page.
        LoseConnection();
        host.LogIn("alice", "alice1");
        Assert.IsType<MainPage>(host.CurrentPage);

        LoseConnection();
        var reloads = 0;
        ReloadMainForm.Manager.ReloadMainFormEvent += () => reloads++;
        host.LogIn("bob", "bob1");
        // Re-logging in as a different user must raise the reload event exactly once and remove
        // the re-login page from the stack.
        Assert.Equal(1, reloads);
        Assert.Equal("bob", Wms.User);
        Assert.DoesNotContain(host.Stack(), p => p is ReLoginPage);
        Assert.Contains(host.Stack(), p => p is MainPage);
    }

    [Fact]
    public void Message_box_shows_and_closes()
    {
        using var host = Wms.Start();
        var message = Locator.Current.GetService<IMessage>()!;
        // The plain and the modal message boxes must each close on OK and leave the login page
        // showing.
        host.OnUiThread(() => message.ShowMessageWindow("Info", "Saved", "OK"));
        Assert.Contains("Saved", host.Screen());
        host.Run("tap OK");
        Assert.IsType<LoginPage>(host.CurrentPage);

        host.OnUiThread(() => message.ShowMessageWindowModal("Info", "Printed", "OK"));
        Assert.Contains("Printed", host.Screen());
        host.Run("tap OK");
        Assert.IsType<LoginPage>(host.CurrentPage);
    }

    [Fact]
    public void Resets_the_form_and_quits()
    {
        using var host = Wms.Start();
        var screen = host.Run("type #3 alice", "type #4 secret", "tap \"Reset form\"");
        Assert.DoesNotContain("alice", screen);
        Assert.DoesNotContain("****", screen);

        Assert.IsType<ApplicationExit>(Locator.Current.GetService<IApplicationExit>());
        var exit = new Exit();
        // A recording stub replaces the real exit service, so Cancel can be checked without ending
        // the test process.
        Locator.CurrentMutable.RegisterConstant<IApplicationExit>(exit);
        var viewModel = (LoginPageViewModel)host.CurrentPage!.BindingContext;
        host.OnUiThread(() => { viewModel.CancelCommand.Execute(null); return 0; });
        Assert.True(exit.Quit);
    }

    sealed class Exit : IApplicationExit
    {
        public bool Quit;
        public void QuitApplication() => Quit = true;
    }
}
