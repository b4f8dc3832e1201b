using CylaLia.Client.Net.Actions;
using MauiHost;
using Splat;
using Xunit;

namespace Part001.Tests;

/// <summary>The ListDemo workflow of the server stand-in (menu tile "Lists"): remote, multi-select and local lists, a combo, the tooltip bar.</summary>
public class ListTests
{
    static int Rows(string screen) => screen.Split('\n').Count(l => l.StartsWith('#') && l.Contains(" item"));

    /// <summary>Opens the Lists tile; with an item code, chooses it on step 1 (a single row after filtering) and goes on to step 2.</summary>
    static Host Open(string? item = null)
    {
        WorkflowsService.RemoveFromRootWorkItem();
        var host = Wms.Start();
        host.LogIn("alice", "alice1");
        host.Run("tap #8", "wait");
        if (item != null)
            host.Run("type #1 " + item, "wait", "tap #2", "tap #5", "wait");
        return host;
    }

    [Fact]
    public void Pages_to_the_end_filters_and_sends_the_chosen_row()
    {
        using var host = Open();
        Assert.Equal(5, Rows(host.Screen()));
        Assert.Equal(10, Rows(host.Run("scroll #6", "wait")));
        Assert.Equal(12, Rows(host.Run("scroll #11", "wait")));
        // The last page's next link is empty: scrolling further loads nothing.
        Assert.Equal(12, Rows(host.Run("scroll #13", "wait")));
        // A quote in the filter text stays inside the server's substring literal.
        var screen = host.Run("type #1 Rock's", "wait");
        Assert.Equal(1, Rows(screen));
        Assert.Contains("IT-011", screen);
        Assert.Equal(2, Rows(host.Run("type #1 pal", "wait")));
        host.Run("tap #3", "tap #5", "wait");
        Assert.Equal("IT-012", Wms.Field("ItemCode"));
        Assert.Equal("Sent", Wms.Field("Status"));
        // The reply is shown again: the list loads pages until the chosen row (on page 3) is there,
        // and Next goes on with it; Back shows it chosen again.
        Assert.Contains("#13 item (selected)\n  IT-012", host.Screen());
        Assert.Contains("Choose bins", host.Run("tap #16", "wait"));
        Assert.Contains("#13 item (selected)\n  IT-012", host.Run("tap #2", "wait"));
    }

    [Fact]
    public void Chooses_several_rows_of_the_item_stock_and_shows_none_for_an_item_without_stock()
    {
        using var host = Open("IT-001");
        var screen = host.Screen();
        Assert.Equal(3, Rows(screen));
        Assert.DoesNotContain("A-03", screen);
        host.Run("tap #2", "tap #4", "tap #6", "wait");
        Assert.Equal("A-01;B-01", Wms.Field("Bins"));
        using var other = Open("IT-003");
        Assert.Equal(0, Rows(other.Screen()));
    }

    [Fact]
    public void A_row_tap_a_row_button_and_a_swipe_item_run_their_own_actions()
    {
        using var host = Open("IT-001");
        host.Run("tap #6", "wait");
        Assert.Contains("swipe [Delete]", host.Screen());
        host.Run("tap #6", "tap #8", "wait");
        Assert.Equal(("Opened", "2"), (Wms.Field("LastAction"), Wms.Field("Line")));
        Assert.Contains("Checked", host.Run("tap #13", "wait"));
        Assert.Contains("Deleted", host.Run("tap #3", "wait"));
    }

    [Fact]
    public void Picks_a_bin_opens_the_tooltip_bar_and_attaches_a_file()
    {
        using var host = Open("IT-001");
        host.Run("tap #6", "wait", "tap #15", "wait");
        Assert.DoesNotContain("Attach", host.Screen());
        Assert.Contains("Attach", host.Run("tap #1"));
        var file = Path.GetTempFileName();
        Assert.Contains("pick a file", host.Run("pick #3 2", "tap #5"));
        host.Run(file, "wait");
        Assert.Contains("/attachments/", Wms.Field("Attachment") as string);
        Assert.DoesNotContain("Attach", host.Run("tap #1"));
        host.Run("tap #6", "wait");
        Assert.Equal(("B-01", "Saved"), (Wms.Field("Bin"), Wms.Field("Status")));
    }

    [Fact]
    public void Signs_on_the_signature_pad_where_a_stroke_starts_inside_it()
    {
        using var host = Open("IT-001");
        host.Run("tap #6", "wait", "tap #15", "wait");
        Assert.Contains("drawing MyGraphView = blank", host.Screen());
        Assert.Contains("= 1 strokes, 3 points", host.Run("draw MyGraphView 10,10 20,20 30,15"));
        // A touch below the 400-high pad starts no stroke: its moves extend the last one.
        Assert.Contains("= 1 strokes, 4 points", host.Run("draw MyGraphView 5,500 10,20"));
    }
}
