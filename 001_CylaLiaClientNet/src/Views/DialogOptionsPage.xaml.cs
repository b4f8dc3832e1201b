/*
 * Shows a titled page of selectable options built in code as a grid, with a tappable row per
 * option and thin separators between rows. Tapping a row either closes the page, for key "-1", or
 * adds the chosen key as a parameter to the current action. In that case it trims the action list
 * so it starts at that action, closes the page and passes the rest to the workflow presenter.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

using CommunityToolkit.Maui.Core;

using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using CylaLia.Client.Net.Views.Controls;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace CylaLia.Client.Net.Views;
public partial class DialogOptionsPage : ContentPage
{
    OptionSelecton _options;
    ActionDescription _act;
    List<ActionDescription> _allActions;
    public DialogOptionsPage(OptionSelecton options, ActionDescription act,List<ActionDescription> allActions)
    {
        InitializeComponent();
        _options = options;
        _act = act.Clone() as ActionDescription;
        _allActions = allActions.Select(x => x.Clone() as ActionDescription).ToList();
        CreateControls();
    }

    void CreateControls()
    {
        // With no options the page keeps only its layout and its title is never set.
        if (_options == null || _options.Options == null || _options.Options.Length == 0)
        {
            return;
        }
        TitleLabel.Text = _options.Title;
        Grid grd = new Grid();
        RowDefinitionCollection rdc = new RowDefinitionCollection();
        // One row per option plus a separator row between each pair, so 3 options give 5 rows:
        // option, line, option, line, option.
        int rcount = _options.Options.Length + (_options.Options.Length - 1);
        for (int i = 0; i < rcount; i++)
        {
            rdc.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
        }
        grd.RowDefinitions = rdc;
        int r = 0;
        foreach (var item in _options.Options)
        {
            // A separator goes before every option except the first, so after the first option r
            // advances by two per option.
            if (r > 0)
            {
                BoxView bv = new BoxView() { HeightRequest = 1, VerticalOptions = LayoutOptions.Center };
                bv.SetDynamicResource(Grid.BackgroundColorProperty,$"BackgroundColorGrey");
                Grid.SetRow(bv, r);
                grd.Add(bv);
                r++;
            }
            Label main = new Label() { Text = item.Value, Margin = new Microsoft.Maui.Thickness(0, 10, 0, 10) };
            main.SetDynamicResource(Label.StyleProperty, "LabelQuestion");
            main.HorizontalOptions = LayoutOptions.Center;
            Grid.SetRow(main, r);
            grd.Add(main);
            // The transparent button shares the label's row, so a tap anywhere on the row reaches
            // the handler, which reads the option key back from CTOptionProperty.
            Button b = new Button { BackgroundColor = Colors.Transparent,Background = Colors.Transparent };
            b.SetValue(CTControl.CTOptionProperty, item.Key);
            b.Clicked += Option_Clicked;
            Grid.SetRow(b, r);
            grd.Add(b);
            r++;
        }

        MainStack.Children.Add(grd);
    }

    private async void Option_Clicked(object? sender, EventArgs e)
    {
        var arg = ((sender as Button)).GetValue(CTControl.CTOptionProperty).ToString();
        // The key "-1" closes the page without running any actions.
        if (arg.Equals("-1", StringComparison.InvariantCultureIgnoreCase))
        {
            ClosePage();
            return;
        }
        var msg = Splat.Locator.Current.GetService<IMessage>();
        var ws = Splat.Locator.Current.GetService<WorkflowsService>();
        int startIndex = 0;
        bool found = false;
        // startIndex counts the actions before the one whose Guid matches _act; if none matches,
        // the list stays whole and no parameter is added.
        foreach (var item in _allActions)
        {
            if (item.Guid == _act.Guid)
            {
                found = true;
                break;
            }
            startIndex++;
        }

        if (found)
        {
            // Drops the earlier actions so index 0 is the matching action; a match at index 2 of 5
            // leaves 3.
            _allActions.RemoveRange(0, startIndex);
            List<ActionParameter> parameters = new List<ActionParameter>();
            parameters.AddRange(_act.Parameters);
            parameters.Add(new ActionParameter() { Name = _options.KeyName, Type = "uri", Value = arg });
            // The matching action gets _act's parameters plus the chosen key, named by KeyName
            // with type "uri".
            _allActions[0].Parameters = parameters.ToArray();
        }
        ClosePage();
        // ClosePage is async void and is not awaited, so these actions may start before the pop
        // finishes.
        await ws.Presenter.HandleActions(this, msg, _allActions);
    }
    async void ClosePage()
    {
        var Navigation = Splat.Locator.Current.GetService<INavigation>();
       // PopAsync is run on the main thread through the INavigation service resolved from Splat.
       await MainThread.InvokeOnMainThreadAsync<Page>(() => Navigation.PopAsync());
    }
}
