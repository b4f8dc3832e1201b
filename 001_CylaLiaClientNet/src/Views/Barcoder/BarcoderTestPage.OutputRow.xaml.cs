/*
 * Builds the page and a row template for barcode variables, in which each row is a 45-unit-high
 * grid of three equal columns. Each column holds a label bound to the variable's name, GS1 code or
 * value.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Models.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderTestPage : ContentPage
{
    public BarcoderTestPage()
    {
        InitializeComponent();
    }

    private static DataTemplate CreateBarcodeVariableTemplate()
    {
        // The factory runs once for each created row, so no two rows share a grid or labels.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(45))
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                }
            };

            grid.Add(CreateVariableCell(nameof(BarcodeVariable.Name)), 0, 0);
            // This nested path is a plain string, so renaming the properties behind it is not
            // caught at compile time.
            grid.Add(CreateVariableCell("GS1.Code"), 1, 0);
            grid.Add(CreateVariableCell(nameof(BarcodeVariable.Value)), 2, 0);

            return grid;
        });
    }

    private static Label CreateVariableCell(string path)
    {
        var label = new Label
        {
            Margin = new Thickness(5),
            VerticalOptions = LayoutOptions.Center
        };
        // The path resolves against the label's binding context, which the template sets to the
        // row's item.
        label.SetBinding(Label.TextProperty, path);
        return label;
    }
}
