/*
 * Builds in code the item template for a list of output variables. Each item is a styled frame
 * holding a one-row grid with the variable name and Copy and Delete buttons. Both buttons take
 * their commands from the nearest ancestor whose binding context is the edit-rule page view model,
 * and both pass the row item as the parameter. Styles are looked up first in this dictionary and
 * then in the application's resources.
 */
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.ViewModels.Barcoder;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Resources.DataTemplates;

public partial class BarcoderRulesTemplates : ResourceDictionary
{
    private DataTemplate CreateOutputVariableItemTemplate()
    {
        // The factory runs once per displayed item, so each row gets its own frame, grid and
        // buttons.
        return new DataTemplate(() =>
        {
            var frame = new Frame
            {
                Style = FindStyle("CTFrame"),
                CornerRadius = 0
            };

            // The row is a fixed 45 units high; the label column gets 2 of 4 star shares and each
            // button gets 1 of 4.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(45))
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                }
            };

            var variableLabel = new Label
            {
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(variableLabel, 0);
            // A path-only binding reads the row item's Variable property through the inherited
            // binding context.
            variableLabel.SetBinding(Label.TextProperty, nameof(BarcodeVariableTableRow.Variable));
            grid.Children.Add(variableLabel);

            var copyButton = new Button
            {
                Margin = new Thickness(5),
                Text = "Copy",
                Style = FindStyle("ButtonInverted")
            };
            Grid.SetColumn(copyButton, 1);
            // The command is resolved on the ancestor view model rather than on the row item.
            copyButton.SetBinding(Button.CommandProperty, new Binding(
                "CopyVariableCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BarcoderEditRulePageViewModel))));
            // The "." path binds the parameter to the row item itself, so the command knows which
            // variable to act on.
            copyButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(copyButton);

            var deleteButton = new Button
            {
                Margin = new Thickness(5),
                Text = "Delete",
                Style = FindStyle("ButtonInverted")
            };
            Grid.SetColumn(deleteButton, 2);
            deleteButton.SetBinding(Button.CommandProperty, new Binding(
                "DeleteOutputVariableCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BarcoderEditRulePageViewModel))));
            deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(deleteButton);

            frame.Content = grid;
            return frame;
        });
    }

    /// <summary>
    /// Returns null when the key is in neither dictionary or when the value found is not a Style.
    /// </summary>
    private Style FindStyle(string key)
    {
        if (TryGetValue(key, out var value))
            return value as Style;

        // A local entry wins over an application entry with the same key.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value as Style;

        return null;
    }
}
