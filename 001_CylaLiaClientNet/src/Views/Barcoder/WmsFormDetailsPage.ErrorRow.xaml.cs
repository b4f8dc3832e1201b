/*
 * Builds a list row template in which each item is shown as a single 45-unit-high grid holding one
 * label that displays the item itself.
 */
namespace CylaLia.Client.Net.Views.Barcoder;

using CylaLia.Client.Net.ViewModels.Barcoder;

public partial class WmsFormDetailsPage : ContentPage
{
    private static DataTemplate CreateItemTemplate()
    {
        // The factory runs once for each realized row, so every row gets its own grid and label.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = new GridLength(45) } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };

            var label = new Label
            {
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, 0);
            // The "." path binds the text to the row's whole binding context, the item itself; the
            // conditional always yields a null source.
            label.SetBinding(Label.TextProperty, new Binding(".", source: RelativeBindingSource.Self == null ? null : null));
            grid.Children.Add(label);

            return grid;
        });
    }
}
