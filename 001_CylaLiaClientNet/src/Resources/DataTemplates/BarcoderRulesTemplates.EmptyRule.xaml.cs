/*
 * Supplies a data template that builds a single-cell grid with a "Select Rule" label centered in
 * it.
 */
using CommunityToolkit.Maui.Views;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.Enums;

namespace CylaLia.Client.Net.Resources.DataTemplates;

public partial class BarcoderRulesTemplates : ResourceDictionary
{
    internal static DataTemplate CreateSelectRuleTemplate()
    {
        // MAUI calls this factory each time the template is used, so every use gets its own new
        // grid and label.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition(GridLength.Star) },
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star) }
            };

            var label = new Label
            {
                Text = "Select Rule",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // Row 0, column 0 is the grid's only star-sized cell, so the label centers within the
            // whole grid.
            grid.Add(label, 0, 0);
            return grid;
        });
    }
}
