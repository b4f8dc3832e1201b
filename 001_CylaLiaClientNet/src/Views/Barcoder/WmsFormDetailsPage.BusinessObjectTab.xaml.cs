/*
 * Builds, in code, a framed two-column table of business-object properties, taking styles from
 * page resources first and application resources second.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class WmsFormDetailsPage : ContentPage
{
    private object LoadPropertiesTemplate()
    {
        var frame = new Frame();
        Grid.SetRow(frame, 0);
        frame.Style = (Style)FindStaticResource("CTFrame");
        frame.Margin = new Thickness(10);

        var collectionView = new CollectionView();
        // Bound by path, so the list shows whatever BOProperties holds on the page's binding
        // context.
        collectionView.SetBinding(ItemsView.ItemsSourceProperty, nameof(WmsFormDetailsViewModel.BOProperties));

        var header = new Grid
        {
            BackgroundColor = (Color)FindStaticResource("MainAccentLightBackground")
        };
        header.RowDefinitions.Add(new RowDefinition(new GridLength(35)));
        // Name gets a fixed 250 units; the star column gives Value the remaining width.
        header.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(250)));
        header.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        header.Children.Add(CreateHeaderLabel("Name", 0));
        header.Children.Add(CreateHeaderLabel("Value", 1));
        collectionView.Header = header;

        // Passing the method rather than a view creates a fresh view for each item.
        collectionView.ItemTemplate = new DataTemplate(LoadPropertyItemTemplate);

        frame.Content = collectionView;
        return frame;
    }

    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        // Returns null when neither dictionary has the key or no application exists.
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }
}
