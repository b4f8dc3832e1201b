/*
 * Builds the page from its XAML and supplies a code-built template that shows each item as text in
 * a 45-unit row.
 */
using CommunityToolkit.Maui.Views;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderTestPage : ContentPage
{
    public BarcoderTestPage()
    {
        InitializeComponent();
    }

    private static DataTemplate CreateItemTemplate()
    {
        // The factory runs once per templated item, so every item gets its own grid and label.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition(new GridLength(45)) },
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star) }
            };

            var label = new Label
            {
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, 0);
            // Path "." binds to the item itself, so the label shows the whole item as text.
            label.SetBinding(Label.TextProperty, new Binding("."));

            grid.Children.Add(label);
            return grid;
        });
    }
}
