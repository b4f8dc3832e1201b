/*
 * Runs the item-count workflow end to end: each test opens it through Open, then drives the UI
 * with host.Run command strings and checks the rendered screen text, the current page and, through
 * Wms.Field, the values the server received. Open clears the workflow service and secret-mode flag
 * an earlier test left behind, starts the host, sets the scale preference and the LeftCtrl key
 * state before logging in, then taps the tile it finds on screen. The tests cover scanner routing,
 * the weight scale, the calculator, the unit converter, WMS form details and a scale service that
 * cannot be reached.
 */
using System.Text.RegularExpressions;
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Models.Barcoder.FormData;
using CylaLia.Client.Net.Scanner;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.Views;
using CylaLia.Client.Net.Views.Barcoder;
using CylaLia.Client.Net.WeightScale;
using MauiHost;
using Splat;
using Xunit;

namespace Part001.Tests;

/// <summary>The ItemCount workflow of the server stand-in: scanner, weight scale, calculator and WMS form details.</summary>
public class TerminalTests
{
    /// <summary>Logs in (holding LeftCtrl for secret mode if asked, the scale switched on if asked) and taps the Item count tile.</summary>
    static Host Open(bool secret = false, bool scale = false)
    {
        WorkflowsService.RemoveFromRootWorkItem();
        // Secret mode is static and would carry over from a secret-mode test into the next one
        // unless it is switched off here.
        SecretMode.Instance.AllowSecretMode = false;
        var host = Wms.Start();
        Preferences.Set("scale", scale);
        // Secret mode is decided at login, so the key has to be down before LogIn and is only
        // released afterwards.
        host.Run("key LeftCtrl " + (secret ? "down" : "up"));
        host.LogIn("alice", "alice1");
        // The tile number is read from the line under "Item count": a screen showing "Item count"
        // followed by "#8" gives "tap #8".
        host.Run("key LeftCtrl up", "tap " + Regex.Match(host.Screen(), @"Item count\n(#\d+)").Groups[1].Value, "wait");
        return host;
    }

    [Fact]
    public void A_scan_runs_the_steps_scanner_action_else_fills_the_focused_field()
    {
        using var host = Open();
        // A scan that arrives from the scanner while another is starting is dropped.
        var scanner = new ScanReceiver();
        host.WhileUiBusy(() => { scanner.OnReceive("999"); scanner.OnReceive("5901234123457"); });
        Assert.NotEqual("PCS", Wms.Field("UomCode"));
        // The first scan, 999, was accepted and left its unknown-barcode message open; OK closes
        // it before the next scan.
        host.Run("tap OK");
        // A known barcode fills ItemCode with IT-100, and the server answers with UomCode PCS.
        Assert.Contains("= \"IT-100\"", host.Run("scan 5901234123457", "wait"));
        Assert.Equal("PCS", Wms.Field("UomCode"));
        Assert.Contains("Unknown barcode 999", host.Run("scan 999", "wait"));
        host.Run("tap OK", "tap #7", "wait");
        // The Note step has no scanner action: the scan lands in the field that had focus.
        Assert.Contains("= \"NOTE-42\"", host.Run("type #1 x", "scan NOTE-42", "wait"));
        // The calculator page takes a scanned number, nothing else.
        host.Run("tap #2", "wait", "tap #5", "wait");
        Assert.IsType<CalculatorPage>(host.CurrentPage);
        Assert.Contains("= \"12.5\"", host.Run("scan 12.5", "wait"));
        // ABC is not a number, so the calculator keeps 12.5.
        Assert.Contains("= \"12.5\"", host.Run("scan ABC", "wait"));
    }

    [Fact]
    public void Reads_weight_into_the_quantity_tares_zeroes_and_chooses_a_scale()
    {
        using var host = Open(scale: true);
        host.Run("tap Set", "wait", "tap \"Bench scale\"", "wait");
        // The chosen scale is saved as the WeightScaleId preference.
        Assert.Equal("S2", Preferences.Get("WeightScaleId", ""));
        // The 1500 ms wait gives the new scale time to report a reading, and tapping #1 then
        // overwrites the typed 1 with the weight.
        host.Run("tap Set", "wait", "tap \"Floor scale\"", "wait 1500", "type #7 1", "tap #1");
        Assert.Contains("#7 entry [] = \"12.500\"", host.Run("wait"));
        // A double tap on Net adds the net weight.
        var vm = host.OnUiThread(() => host.CurrentPage!.GetVisualTreeDescendants().OfType<CylaLia.Client.Net.Views.Controls.CT_WeightScale>().First().ViewModel);
        host.OnUiThread(() => { vm.NetAddCommand.Execute(null); return 0; });
        // The 12.5 net weight is added to the 12.5 already in the quantity, giving 25.000.
        Assert.Contains("= \"25.000\"", host.Run("wait"));
        var screen = host.Run("tap Tare", "wait 1500");
        Assert.Contains("Net\n  0", screen);
        // Tare zeroes the net weight only; Zero then clears the gross weight as well.
        Assert.Contains("Gross\n  12.5", screen);
        Assert.Contains("Gross\n  0", host.Run("tap Zero", "wait 1500"));
    }

    [Fact]
    public void Opens_the_calculator_from_the_quantity_computes_and_copies_or_adds_the_result()
    {
        using var host = Open();
        host.Run("scan IT-100", "wait", "tap #5", "wait");
        // Operators apply left to right: 2 + 3 X 4 = 20.
        Assert.Contains("\n20\n", host.Run("tap 2", "tap +", "tap 3", "tap X", "tap 4", "tap ="));
        // Copy puts 20 into the quantity, shown with three decimals.
        Assert.Contains("= \"20.000\"", host.Run("tap Copy", "wait"));
        // (9 - 4) / 5 = 1, and Add adds it to 20, giving the 21.000 below.
        host.Run("tap #5", "wait", "tap 9", "tap -", "tap 4", "tap /", "tap 5", "tap =", "tap Add", "wait");
        Assert.Contains("= \"21.000\"", host.Screen());
        // A second point is ignored: 1.52 + 1 = 2.52.
        Assert.Contains("\n2.52\n", host.Run("tap #5", "wait", "tap 1", "tap .", "tap 5", "tap .", "tap 2", "tap +", "tap 1", "tap ="));
    }

    [Fact]
    public void Converts_between_units_of_measure_both_ways()
    {
        using var host = Open();
        host.Run("scan IT-100", "wait", "tap #5", "wait");
        // The target starts at the item's own unit.
        var screen = host.Run("tap \"UoM Converter\"");
        Assert.Contains("To\n#5 tap this\n  PCS", screen);
        // 2 BOX gives 24 PCS, so one box holds 12 pieces.
        Assert.Contains("\n24\n", host.Run("tap #4", "tap BOX", "type #3 2", "tap Calculate"));
        // With PACK as the target, the same 2 boxes make 4 packs, so one pack holds 6 pieces.
        Assert.Contains("\n4\n", host.Run("tap #5", "tap PACK", "tap Calculate"));
        // 2 PACK is 12 pieces, which is 1 BOX.
        Assert.Contains("\n1\n", host.Run("tap #4", "tap PACK", "tap #5", "tap BOX", "tap Calculate"));
        Assert.Contains("= \"1.000\"", host.Run("tap Copy", "wait"));
    }

    [Fact]
    public void Opens_WMS_form_details_in_secret_mode_and_tests_a_barcode()
    {
        using (var plain = Open())
            Assert.DoesNotContain("new_info.png", plain.Screen());
        using var host = Open(secret: true);
        var screen = host.Run("tap #1", "wait");
        Assert.IsType<WmsFormDetailsPage>(host.CurrentPage);
        Assert.Contains("[ItemCount][Count]", screen);
        Assert.Contains("ItemCode\n- item\n  Qty", screen);
        // The Decoder button fills the field with the decoder's code, D0001.
        Assert.Contains("= \"D0001\"", host.Run("tap Decoder", "wait"));
        screen = host.Run("type #9 010590123412345710LOT7", "tap \"Test barcode\"", "wait");
        Assert.Contains("ItemCode\n  12345", screen);
        Assert.Contains("LOT7", screen);
    }

    [Fact]
    public void A_scale_service_that_does_not_answer_is_not_connected()
    {
        using var host = Wms.Start();
        host.LogIn("alice", "alice1");
        var service = WeightScaleManager.Manager.WeightScaleService;
        // The service is connected right after login with the default address.
        Assert.True(service.Connected);
        Locator.Current.GetService<WMSSettings>()!.WeightScaleServiceAdress = Wms.Unreachable();
        // Connected follows the setting as it is now: once the address points nowhere, the same
        // service object reports false.
        Assert.False(service.Connected);
        Assert.ThrowsAny<Exception>(() => service.GetDevices());
    }
}
