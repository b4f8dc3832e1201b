/*
 * Builds the row template for the details page's property list, showing each item's Name and Value
 * side by side in a two-column grid.
 */
using CylaLia.Client.Net.Models.Barcoder.FormData;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class WmsFormDetailsPage : ContentPage
{
    private static DataTemplate CreateBOPropertyTemplate()
    {
        // The factory runs once per displayed row, so every row gets its own Grid and labels, and
        // the bindings resolve against that row's item.
        return new DataTemplate(() =>
        {
            var root = new Grid();
            // The fixed 250-unit name column keeps values aligned across rows, and the star column
            // gives the value the remaining width.
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var nameLabel = new Label
            {
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(nameLabel, 0);
            // nameof only supplies the path string, so this binds to any item with a Name
            // property.
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(SimpleDataObject.Name)));
            root.Children.Add(nameLabel);

            var valueLabel = new Label
            {
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(valueLabel, 1);
            valueLabel.SetBinding(Label.TextProperty, new Binding(nameof(SimpleDataObject.Value)));
            root.Children.Add(valueLabel);

            return root;
        });
    }
}
