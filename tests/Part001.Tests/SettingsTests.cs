using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.Views;
using MauiHost;
using Splat;
using Xunit;

namespace Part001.Tests;

/// <summary>Settings (General, Documents, Scanner, Logs tabs), WMS info and connection test.</summary>
public class SettingsTests
{
    /// <summary>Logs in if not yet, and opens the settings as the menu's local action "application.settings" does.</summary>
    static string OpenFromMenu(Host host)
    {
        if (host.CurrentPage is LoginPage)
            host.LogIn("alice", "alice1");
        // The action goes to the ActionsService on the UI thread with no parameters, as the menu's
        // local tile sends it.
        var action = new ActionDescription { Type = "local", Url = "application.settings" };
        host.OnUiThread(() => Locator.Current.GetService<ActionsService>()!.HandleAction(action, []));
        return host.Run("wait");
    }

    [Fact]
    public void Saves_general_settings_reloads_them_and_cancel_discards()
    {
        using var host = Wms.Start();
        // A scanner change left by Cancel must not be saved by a later visit that does not open the tab.
        host.Run("tap #6", "tap Scanner", "type #5 30", "tap #10");
        // A valid address saved with #19 returns to the login page; #13 is the checkbox stored as
        // EnableLargeMenuIcons, checked here from unchecked.
        host.Run("tap #6", "type #5 " + Wms.Url.TrimEnd('/'), "check #13", "tap #19");
        Assert.IsType<LoginPage>(host.CurrentPage);
        Assert.Equal(Wms.Url.TrimEnd('/'), Preferences.Get("serverAddress", ""));
        // Still 29: the 30 typed before Cancel was dropped, even though this save never opened the
        // Scanner tab.
        Assert.Equal("29", Preferences.Get("ScannerGroupSeparator", ""));
        var screen = host.Run("tap #6");
        Assert.Contains("#13 checkbox ContentCheckBox = [x]", screen);

        // Changes followed by Cancel (#20) leave both the address and the checkbox as last saved.
        host.Run("type #5 http://elsewhere/", "check #13", "tap #20");
        screen = host.Run("tap #6");
        Assert.Contains("= \"" + Wms.Url.TrimEnd('/') + "\"", screen);
        Assert.Contains("#13 checkbox ContentCheckBox = [x]", screen);

        // A bad address is refused and nothing is saved.
        Assert.Contains("Incorrect URL format", host.Run("type #5 no address", "check #13", "tap #19"));
        // The checkbox was unchecked before the refused save, yet the stored flag is still True.
        Assert.Equal("True", Preferences.Get("EnableLargeMenuIcons", ""));
    }

    [Fact]
    public void Chooses_a_printer_from_the_server_list()
    {
        using var host = Wms.Start();
        OpenFromMenu(host);
        var list = host.Run("tap #7");
        Assert.Contains("Dock printer", list);
        Assert.DoesNotContain("No printer", list);
        // The stored value is P2, not the name shown in the list, and reopening shows the name
        // again.
        host.Run("tap \"Office printer\"", "tap #19");
        Assert.Equal("P2", Preferences.Get("PrinterName", ""));
        Assert.Contains("Office printer", OpenFromMenu(host));
    }

    [Fact]
    public void Saves_document_defaults_and_scanner_settings_into_the_request_headers()
    {
        using var host = Wms.Start();
        host.Run("tap #6", "tap Documents", "check #5", "type #6 WH01", "tap Scanner", "type #5 30");
        // Prefix and suffix are shown on Windows only: set on the tab's view model.
        var vm = Locator.Current.GetService(typeof(ServerConnection).Assembly.GetType("CylaLia.Client.Net.ViewModels.ScannerSettingsPageViewModel")!)!;
        host.OnUiThread(() => { vm.GetType().GetProperty("ScannerDesktopPrefix")!.SetValue(vm, 5); vm.GetType().GetProperty("ScannerDesktopSuffix")!.SetValue(vm, 6); return 0; });
        // One save (#9) writes both tabs and also fills the shared ServerConnectionHeaders
        // instance.
        host.Run("tap #9");
        // Checking #5 turned the warehouse choice off, hence False.
        Assert.Equal("False", Preferences.Get("ShowWarehousesForGRPO", ""));
        Assert.Equal("WH01", Preferences.Get("DefualtWhsForGRPO", ""));
        Assert.Equal("30", Preferences.Get("ScannerGroupSeparator", ""));
        Assert.Equal("5", Preferences.Get("ScannerPrefix", ""));
        var headers = ServerConnectionHeaders.Instance;
        Assert.Equal((5, 6, 30), (headers.ScannerPrefix, headers.ScannerSufix, headers.ScannerGroupSeparator));
    }

    [Fact]
    public void Lists_sends_shares_and_deletes_logs()
    {
        using var host = Wms.Start();
        var logs = Directory.CreateTempSubdirectory().FullName;
        var name = Guid.NewGuid() + ".log";
        File.WriteAllText(Path.Combine(logs, name), "line");
        var manager = typeof(ServerConnection).Assembly.GetType("CylaLia.Client.Net.Logs.CTLogManager")!;
        // The log manager is a singleton reached by reflection; its folder is pointed at a temp
        // directory holding only this log.
        manager.GetProperty("LogsFolder")!.SetValue(manager.GetProperty("Manager")!.GetValue(null), logs);

        host.Run("tap #6", "tap Logs", "tap " + name);
        Assert.Contains("Log file " + name + " saved", host.Run("tap #8"));
        // The server files logs in a subfolder named by the hardware key, so the search covers all
        // directories; the GUID name makes the match unique.
        Assert.Single(Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data", "logs"), name, SearchOption.AllDirectories));
        Assert.Contains("share: Share log file " + Path.Combine(logs, name), host.Run("tap OK", "tap #9"));
        // Delete (#7) removes the file both from the list and from disk.
        Assert.DoesNotContain(name, host.Run("tap #7"));
        Assert.Empty(Directory.GetFiles(logs));
    }

    [Fact]
    public void Shows_WMS_info_and_overrides_the_client_version()
    {
        using var host = Wms.Start();
        // Logging in by hand picks the North database, whose company and database names the info
        // page (#10) then shows.
        host.Run("type #3 alice", "type #4 alice1", "tap MainButton", "tap North");
        OpenFromMenu(host);
        var screen = host.Run("tap #10");
        Assert.Contains("North Depot Inc", screen);
        Assert.Contains("WMS_NORTH", screen);
        Assert.Contains("alice", screen);
        Assert.Contains("Server Version\n  1.0.0", screen.ReplaceLineEndings("\n"));
        // The override is kept in Preferences and shown in place of the client version when the
        // info page opens again.
        host.Run("tap #2", "type #2 9.9.9", "tap Save");
        Assert.Equal("9.9.9", Preferences.Get("OverrideClientVersion", ""));
        Assert.Contains("tap 9.9.9", host.Run("tap #4", "tap #10"));
    }

    [Fact]
    public void Tests_server_ping_and_download_speed()
    {
        using var host = Wms.Start();
        host.Run("tap #6", "tap \"Connection test\"");
        Assert.Contains("status:\nOK", host.Run("tap Test").ReplaceLineEndings("\n"));
        // Ping runs for about 600 ms before Stop; only the Received count is checked.
        Assert.Contains("Received = ", host.Run("tap Ping", "tap Start", "wait 600", "tap Stop"));
        Assert.Matches(@"\d+(\.\d+)?\(kb/s\)", host.Run("tap Download", "tap Start", "wait 1000"));
    }

    [Fact]
    public void A_wrong_address_fails_the_connection_test()
    {
        // Both Test and Download are expected to report the refused connection.
        using var host = Wms.Start(Wms.Unreachable());
        host.Run("tap #6", "tap \"Connection test\"");
        Assert.Contains("Connection refused", host.Run("tap Test"));
        Assert.Contains("Connection refused", host.Run("tap Download", "tap Start", "wait 1000"));
    }
}
