using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.CTBusinessObject;
using CylaLia.Client.Net.Factory;
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.ViewModels.Details;
using CylaLia.Client.Net.Views;
using CylaLia.Client.Net.Views.Controls;
using CylaLia.Client.Net.Views.Settings;
using MauiHost;
using Splat;
using Xunit;

namespace Part001.Tests;

/// <summary>The main menu that MainPage builds from the server's application description (data/application.xml).</summary>
public class MainMenuTests
{
    /// <summary>Logged in as alice, on the main menu: tiles #3 Goods receipt, #4 Inventory, #5 Settings, #6 Quit, #7 Barcoder Setup.</summary>
    static Host Menu()
    {
        // What an earlier run left in Splat: a workflow service drawing into its own, gone, page,
        // and a stand-in exit (LoginTests), which would outrank the program's own.
        WorkflowsService.RemoveFromRootWorkItem();
        Locator.CurrentMutable.UnregisterAll<IApplicationExit>();
        var host = Wms.Start();
        host.LogIn("alice", "alice1");
        return host;
    }

    static CT_StartGrid Grid(Host host) => host.OnUiThread(() => Locator.Current.GetService<VerticalStackLayout>()!.Children.OfType<CT_StartGrid>().SingleOrDefault()!);

    [Fact]
    public void Shows_the_main_menu_after_login()
    {
        using var host = Menu();
        var screen = host.Screen();
        Assert.Contains("alice @", screen);
        foreach (var tile in new[] { "Goods receipt", "Inventory", "Settings", "Quit", "Barcoder Setup" })
            Assert.Contains(tile, screen);
        // Visible=False in its customPropertyBinding.
        Assert.DoesNotContain("Production", screen);
        var app = Locator.Current.GetService<CT_Application>()!;
        Assert.Same(app, ControlFactory.CTApp);
        Assert.Equal(3, app.QtyNumberFormatInfo.NumberDecimalDigits);
        // A remote tile opens its workflow.
        Assert.Contains("Supplier", host.Run("tap #3", "wait"));
    }

    [Fact]
    public void Switches_between_grid_and_list_and_remembers_it()
    {
        using var host = Menu();
        bool Rows<T>() => host.OnUiThread(() => Grid(host).GetVisualTreeDescendants().Any(e => e is BindableObject { BindingContext: T }));
        Assert.True(Rows<StartGridGridDataRow>());
        host.Run("tap #2");
        Assert.True(Rows<StartGridListDataRow>());
        Assert.False(Rows<StartGridGridDataRow>());
        Assert.Equal("LIST", Preferences.Get("MainMenuLastLayout", ""));
        // A list tile opens the submenu, which is drawn as a list too.
        host.Run("tap #4", "wait");
        Assert.Equal(StartGridLayout.List, Grid(host).ViewModel.Sections[0].CurrentLayout);
        host.Run("tap #1", "tap #1");
        Assert.Equal(StartGridLayout.Grid, Grid(host).ViewModel.Sections[0].CurrentLayout);
        Assert.Equal("GRID", Preferences.Get("MainMenuLastLayout", ""));
    }

    [Fact]
    public void Opens_a_submenu_goes_back_and_exits()
    {
        using var host = Menu();
        var screen = host.Run("tap #4", "wait");
        var submenu = Grid(host).ViewModel;
        Assert.True(submenu.IsSubmenu);
        Assert.Equal("Inventory", submenu.Sections[0].Title);
        Assert.Contains("Stock count", screen);
        // Visible=TransferAllowed, false in the workflow's header; the back button is no tile.
        Assert.DoesNotContain("Transfer", screen);
        Assert.Equal("Back", submenu.BackButtonText);
        Assert.Contains("Goods receipt", host.Run("tap #1"));
        var menu = Grid(host).ViewModel;
        Assert.False(menu.IsSubmenu);
        // Exit, on the top menu, quits.
        host.OnUiThread(() => { menu.ExitCommand.Execute(null); return 0; });
        Assert.True(host.HasQuit);
    }

    [Fact]
    public void Custom_bindings_read_an_unset_flag_as_false_and_compare_header_fields()
    {
        var header = new BusinessItem();
        header.Header.Add(new BusinessProperty { Name = "TransferAllowed", DataType = PropertyDataType.BOBool });
        header.Header.Add(new BusinessProperty { Name = "Qty", DataType = PropertyDataType.BOInt, Value = 3 });
        header.Header.Add(new BusinessProperty { Name = "QtyMax", DataType = PropertyDataType.BOInt, Value = 5 });
        bool Visible(string binding)
        {
            var button = new Button();
            ControlFactory.SetCustomBindingForControl(new Item { CustomPropertyBinding = "Visible=" + binding }, header, button);
            return button.IsVisible;
        }
        Assert.False(Visible("TransferAllowed"));
        Assert.True(Visible("Qty ne QtyMax"));
        // "Qty" is also the start of "QtyMax": each name is read on its own.
        Assert.False(Visible("Qty eq QtyMax"));
    }

    [Fact]
    public void Local_tiles_open_the_settings_and_quit()
    {
        using var host = Menu();
        host.Run("tap #5");
        Assert.IsType<OptionsPageNew>(host.CurrentPage);
        host.Run("back");

        host.Run("tap #6");
        Assert.True(host.HasQuit);
    }

    [Fact]
    public void A_missing_description_is_reported_and_leaves_the_menu_empty()
    {
        var file = Path.Combine(AppContext.BaseDirectory, "data", "application.xml");
        File.Move(file, file + ".off");
        try
        {
            using var host = Menu();
            Assert.Contains("No application description", host.Screen());
            host.Run("tap OK");
            Assert.IsType<MainPage>(host.CurrentPage);
            Assert.Null(Grid(host));
        }
        finally
        {
            File.Move(file + ".off", file);
        }
    }
}
