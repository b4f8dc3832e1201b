/*
 * Builds, in code, the item template for barcode variable rows: a single 45-unit row split into
 * three equal columns, whose labels show a variable's name, its GS1 code and its value.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class WmsFormDetailsPage : ContentPage
{
    private static DataTemplate CreateBarcodeVariableTemplate()
    {
        // The factory lambda runs for each templated item, so every row gets its own grid and
        // labels; one shared view could not sit in several parents.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(45d) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            grid.Children.Add(CreateBarcodeVariableLabel("Name", 0));
            // A dotted path binds through the nested GS1 object; if that object is null, the label
            // shows nothing.
            grid.Children.Add(CreateBarcodeVariableLabel("GS1.Code", 1));
            grid.Children.Add(CreateBarcodeVariableLabel("Value", 2));

            return grid;
        });
    }

    private static Label CreateBarcodeVariableLabel(string path, int column)
    {
        var label = new Label
        {
            Margin = new Thickness(5d),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(label, column);
        Grid.SetRow(label, 0);
        // The path resolves against the row's binding context, which is the bound item, not the
        // page.
        label.SetBinding(Label.TextProperty, path);
        return label;
    }
}
