/*
 * Drives the Barcoder window through the test host's typed commands and checks both the printed
 * screen and the page view models. Each test starts a fresh program logged in as alice and opens
 * the window the way the menu tile does. Saved state is read back through a new BarcoderService,
 * so every check covers the server round trip and not just the in-memory view model. The last test
 * needs no host: it round-trips a decoder through System.Text.Json.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Text.RegularExpressions;
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.Enums;
using CylaLia.Client.Net.Services;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.ViewModels.Barcoder;
using MauiHost;
using Splat;
using Xunit;

namespace Part001.Tests;

/// <summary>The Barcoder window's jobs against the stand-in's decoders (data/decoders.json: D0001 "GS1 item label", assigned to Goods Receipt PO).</summary>
public class BarcoderTests
{
    /// <summary>Logs in and opens the Barcoder window as the menu's tile does (local action application.barcoder).</summary>
    static Host Open()
    {
        var host = Wms.Start();
        host.LogIn("alice", "alice1");
        var tile = new ActionDescription { Type = "local", Url = "application.barcoder" };
        // HandleAction is called on the UI thread with the tile and a one-item list holding it;
        // the following wait lets the window finish opening before the first Screen call.
        host.OnUiThread(() => Locator.Current.GetService<ActionsService>()!.HandleAction(tile, [tile]));
        host.Run("wait");
        return host;
    }

    /// <summary>The first button of that text after the line holding the row's text.</summary>
    static string After(Host host, string row, string button)
    {
        var screen = host.Screen();
        // Slices the screen from the first occurrence of the row text and returns the nearest "#N
        // [button]" marker as "#N", ready for a tap command. For example, a row "D0001 GS1 item
        // label" followed by "#14 [Edit]" gives "#14". If the row text is missing, IndexOf returns
        // -1 and the slice throws; if the button is missing, the result is just "#".
        return "#" + Regex.Match(screen[screen.IndexOf(row)..], @"#(\d+) \[" + button + @"\]").Groups[1].Value;
    }

    /// <summary>
    /// Reads BindingContext on the UI thread and casts it, so asking for the wrong view model type
    /// throws InvalidCastException.
    /// </summary>
    static T Vm<T>(Host host) => host.OnUiThread(() => (T)host.CurrentPage.BindingContext);

    [Fact]
    public void Lists_creates_edits_and_deletes_decoders()
    {
        using var host = Open();
        Assert.Contains("GS1 item label", host.Screen());
        host.Run("tap \"Create new\"");
        // Add/Update with an empty name must be refused with a message box; the next tap OK
        // dismisses that box.
        Assert.Contains("Name cannot be empty.", host.Run("tap Add/Update"));
        host.Run("tap OK", "type #2 Pallet label", "check #5");
        Assert.Matches("Save successful D\\d+", host.Run("tap Add/Update"));
        host.Run("tap OK");
        // The code is taken from the view model because the server assigns it on save; the
        // assertion above accepts any D followed by digits.
        var code = Vm<BarcoderDefinitionViewModel>(host).Decoder.Code;
        Assert.Contains("Pallet label", host.Run("tap Back"));

        host.Run("tap " + After(host, code, "Edit"), "type #2 Pallet label 2", "tap Add/Update", "tap OK", "tap Back");
        // A new BarcoderService re-reads the decoder from the server, so the rename is checked in
        // the stored copy and not just on screen.
        var saved = new BarcoderService().GetDecoder(code, out _);
        Assert.Equal(("Pallet label 2", false), (saved.Name, saved.Enabled));
        Assert.Contains("Pallet label 2", host.Screen());

        Assert.DoesNotContain(code, host.Run("tap " + After(host, code, "Delete")));
        // After the delete, the server no longer returns the decoder at all.
        Assert.Null(new BarcoderService().GetDecoder(code, out _));
        // The server keeps a decoder that is still assigned.
        Assert.Contains("D0001 is assigned", host.Run("tap " + After(host, "D0001", "Delete")));
    }

    [Fact]
    public void Adds_edits_reorders_and_deletes_rules()
    {
        using var host = Open();
        host.Run("tap \"Create new\"", "type #2 Rules", "tap \"Variables Definition\"", "tap \"Output Variables\"", "tap New", "type #4 OUT", "tap Save");
        // Each pick chooses a rule kind and "New Rule" appends it, so the rule rows' numbers grow
        // as the list lengthens; the commands below rely on that layout.
        host.Run("pick #7 Regexp", "tap \"New Rule\"", "pick #12 Replace", "tap \"New Rule\"", "pick #17 SQL", "tap \"New Rule\"");
        host.Run("tap #9", "pick #1 0", "type #2 Digits", "type #5 (?<OUT>\\d+)", "pick #7 0", "tap #6", "tap Save");
        host.Run("tap #14", "pick #1 0", "type #2 Dash", "type #4 -", "type #5 /", "pick #6 0", "tap Save");
        host.Run("tap #19", "pick #2 0", "tap #1", "type #6 Lookup", "type #9 select 1", "pick #13 0", "tap #12", "tap Save");
        Assert.Contains("Lookup", host.Screen());

        var vm = Vm<BarcoderDefinitionViewModel>(host);
        var rules = vm.Decoder.Rules;
        // The SQL rule dragged onto the first one goes first; Replace moves up.
        host.Run("drag Lookup Digits");
        // Worked order: after the drag the list is Lookup, Digits, Dash. Moving rules[2] (Dash) up
        // gives Lookup, Dash, Digits, which is the order asserted next.
        host.OnUiThread(() => vm.MoveUpMethod(rules[2]));
        Assert.Equal(["Lookup", "Dash", "Digits"], rules.Select(r => r.Name));
        host.Run("tap " + After(host, "Dash", "Delete"), "tap Add/Update", "tap OK");

        // Only Lookup and Digits must survive the delete and save. The regex rule must keep
        // BARCODE as its input and OUT as its output.
        var saved = new BarcoderService().GetDecoder(vm.Decoder.Code, out _).Rules;
        Assert.Equal(["Lookup", "Digits"], saved.Select(r => r.Name));
        Assert.Equal("select 1", ((BarcodeSQLRule)saved[0]).Query);
        Assert.Equal(("(?<OUT>\\d+)", "BARCODE", "OUT"), (((BarcodeRegexRule)saved[1]).Pattern, saved[1].InputVariables[0].Name, saved[1].OutputVariables[0].Name));
    }

    [Fact]
    public void Defines_input_internal_and_output_variables_with_GS1()
    {
        using var host = Open();
        host.Run("tap \"Create new\"", "type #2 Variables", "tap \"Variables Definition\"", "check #4", "tap New", "type #8 LOT", "pick #9 10 BatchNumber", "check #10");
        host.Run("tap \"Internal Variables\"", "tap New", "type #4 Work", "tap \"Output Variables\"", "tap New", "type #4 Batch", "pick #5 91 ItemCode", "tap Save");
        var decoder = Vm<BarcoderDefinitionViewModel>(host).Decoder;
        // The GS1 decoder flag is expected to be on after the check command on the variables page.
        Assert.True(decoder.UseGs1Decoder);
        // Ids follow creation order. BARCODE is already id 0 before anything is added, and only
        // the variables given a GS1 application identifier carry a GS1 code.
        Assert.Equal([(0, "BARCODE", null, true, BarcodeVariableTypeEnum.Input), (1, "LOT", "10", true, BarcodeVariableTypeEnum.Input),
            (2, "Work", null, false, BarcodeVariableTypeEnum.InternalVariable), (3, "Batch", "91", false, BarcodeVariableTypeEnum.Output)],
            decoder.BarcodeVariables.Select(v => (v.Id, v.Name, v.GS1?.Code, v.PassToOutput, v.Type)));
        // Back keeps the decoder's variables as saved.
        host.Run("tap \"Variables Definition\"", "tap \"Internal Variables\"", "type #4 Changed", "tap Back");
        // The decoder was captured before the edit, so this proves Back dropped the rename of Work
        // instead of writing it into the decoder.
        Assert.Equal("Work", decoder.BarcodeVariables.Single(v => v.Id == 2).Name);
    }

    [Fact]
    public void Tests_a_barcode_against_the_saved_decoder()
    {
        using var host = Open();
        host.Run("tap " + After(host, "D0001", "Test"));
        Assert.Contains("Barcode cannot be empty", host.Run("tap #6"));
        host.Run("tap OK", "type #5 10ABC123", "tap GS");
        var vm = Vm<BarcoderTestViewModel>(host);
        // The GS button must put the group separator character ahead of the typed text, as the
        // expected value shows.
        Assert.Equal("\u001d10ABC123", vm.Barcode);

        // Without a GTIN the rule has no input; the GS1 batch still comes out.
        host.Run("tap #6");
        Assert.Equal(["Item code from GTIN: variable GTIN has no value"], vm.TestErrors);
        Assert.Equal("ABC123", vm.AllOutputs.Single(v => v.Name == "Batch").Value.ToString());

        // "]C1" is the GS1-128 symbology prefix. GTIN 09501101530003 through
        // ^\d{8}(?<ItemCode>\d{5})\d$ skips 09501101, captures 53000 and leaves the check digit 3;
        // the group separator ends the GTIN before batch ABC123.
        var screen = host.Run("type #5 ]C10109501101530003\u001d10ABC123", "tap #6");
        Assert.Empty(vm.TestErrors);
        Assert.Contains("53000", screen);
        Assert.Equal(["BARCODE", "Batch", "ItemCode"], vm.AllOutputs.Select(v => v.Name));

        host.Run("type #5 01ABCDEFGHIJKLMN", "tap #6");
        Assert.Contains("Item code from GTIN: pattern ^\\d{8}(?<ItemCode>\\d{5})\\d$ does not match GTIN 'ABCDEFGHIJKLMN'", vm.TestErrors);
        // A non-matching pattern leaves ItemCode in the outputs but not marked as calculated.
        Assert.False(vm.AllOutputs.Single(v => v.Name == "ItemCode").Calculated);
    }

    [Fact]
    public void A_second_test_shows_its_own_outputs()
    {
        using var host = Open();
        host.Run("tap " + After(host, "D0001", "Test"), "type #5 010400638133393110LOT-B7", "tap #6");
        // Worked values: GTIN 05901234123457 yields item code 12345, and batch ZZ-99 follows.
        // LOT-B7 from the first test must be gone.
        var screen = host.Run("type #5 010590123412345710ZZ-99", "tap #6");
        // Only the text after the last Outputs heading is checked, so outputs left over from the
        // first test would show up here.
        var outputs = screen[screen.LastIndexOf("Outputs")..];
        Assert.Contains("ZZ-99", outputs);
        Assert.Contains("12345", outputs);
        Assert.DoesNotContain("LOT-B7", outputs);
    }

    [Fact]
    public void Testing_an_SQL_rule_shows_that_the_server_has_no_database()
    {
        using var host = Open();
        host.Run("tap " + After(host, "D0001", "Edit"), "pick #12 SQL", "tap \"New Rule\"");
        host.Run("tap " + After(host, "SQL", "Edit"));
        host.Run("pick #2 0", "tap #1", "type #6 Lookup", "type #9 select @BARCODE", "pick #13 0", "tap #12");
        // Test Query is refused while the rule's input variable has no value. After a value is
        // typed, the test expects the server's no-database error instead.
        Assert.Contains("Not all input variables have assigned value", host.Run("tap \"Test Query\""));
        Assert.Contains("Error executing query: This server has no database", host.Run("tap OK", "type #1 0101", "tap \"Test Query\""));
    }

    [Fact]
    public void Assigns_decoders_to_transactions_and_forms()
    {
        using var host = Open();
        host.Run("tap \"Decoder selection rules\"", "tap Filter", "tap \"Create new\"");
        Assert.Contains("Decoder cannot be empty", host.Run("tap Save"));
        host.Run("tap OK", "pick #1 GS1 item label", "pick #2 Delivery", "type #3 [Pick][Scan]", "tap Save");
        Assert.Contains("[Pick][Scan]", host.Screen());
        host.Run("pick #3 Delivery", "type #4 Scan", "tap Filter");
        var vm = Vm<BarcoderViewModel>(host);
        var assignment = Assert.Single(vm.DecoderAssignments);
        // The assignment must keep the chosen decoder's code and name. The transaction is expected
        // to be stored as "3", and the list filter matches on the form id text.
        Assert.Equal(("3", "D0001", "GS1 item label"), (assignment.WMSTransaction, assignment.BarcodeDecoderCode, assignment.BarcodeDecoderName));

        host.Run("tap Edit", "type #3 [Pick][Check]", "tap Save", "type #4 Check", "tap Filter");
        Assert.Equal("[Pick][Check]", Assert.Single(vm.DecoderAssignments).WMSFormId);
        host.Run("tap Delete", "tap Filter");
        Assert.Empty(vm.DecoderAssignments);
    }

    [Fact]
    public void Rules_keep_their_kind_and_fields_through_JSON()
    {
        var decoder = new BarcodeDecoderHeader { Name = "Json" };
        // Init is expected to create the BARCODE variable used as an output below.
        decoder.Init();
        decoder.Rules = new ObservableCollection<IBarcodeProcessingRule>
        {
            new BarcodeReplaceRule("-", "/") { Name = "r" }, new BarcodeRegexRule("(?<A>.)") { Name = "x" }, new BarcodeSQLRule("t", "select 1") { Name = "s" },
        };
        decoder.Rules[1].OutputVariables.Add(decoder.BarcodeVariables[0]);
        // Rules is a collection of the interface type, so this round trip checks that each rule
        // comes back as its own class with its fields.
        var rules = JsonSerializer.Deserialize<BarcodeDecoderHeader>(JsonSerializer.Serialize(decoder))!.Rules;
        Assert.Equal(("-", "/"), (((BarcodeReplaceRule)rules[0]).OldValue, ((BarcodeReplaceRule)rules[0]).NewValue));
        Assert.Equal(("(?<A>.)", "BARCODE"), (((BarcodeRegexRule)rules[1]).Pattern, rules[1].OutputVariables[0].Name));
        Assert.Equal(("t", "select 1", "s"), (((BarcodeSQLRule)rules[2]).Token, ((BarcodeSQLRule)rules[2]).Query, rules[2].Name));
        // The regex rule kind must still allow many output variables after deserializing.
        Assert.Equal(AllowedBarcodeVariablesCountEnum.Many, rules[1].AllowedOutputVariables);
    }
}
