/*
 * Builds the barcoder page's decoder list screen in code rather than XAML. LoadDecoderListTemplate
 * assembles a framed list above a row of buttons and returns the root view. Every binding uses a
 * bare path, so it resolves against the BindingContext that the returned view inherits. That
 * context must expose IsBusy, Decoders, SelectedDecoder, GridVisible, CreateCommand and
 * CloseCommand. Styles and colours come through FindResource, which checks the page's resources
 * before the application's and throws if a key is missing.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderPage : ContentPage
{
    private View LoadDecoderListTemplate()
    {
        // Two rows: the framed list takes the remaining height (star), and the button row takes
        // only what it needs (auto).
        var root = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            },
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star }
            }
        };

        var frame = new Frame
        {
            Style = FindResource<Style>("CTFrame"),
            CornerRadius = 0f,
            Margin = new Thickness(10)
        };
        Grid.SetRow(frame, 0);

        var content = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            },
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star }
            }
        };

        // The busy indicator and the scroll view share row 0 across both columns, so they overlap;
        // the scroll view is added later and is drawn above the indicator.
        var busyIndicator = new ActivityIndicator { Margin = new Thickness(40) };
        Grid.SetRow(busyIndicator, 0);
        Grid.SetColumn(busyIndicator, 0);
        Grid.SetColumnSpan(busyIndicator, 2);
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
        content.Children.Add(busyIndicator);

        var scrollView = new ScrollView { Margin = new Thickness(10) };
        Grid.SetRow(scrollView, 0);
        Grid.SetColumn(scrollView, 0);
        Grid.SetColumnSpan(scrollView, 2);

        var decoderList = new CollectionView { SelectionMode = SelectionMode.Single };
        decoderList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Decoders"));
        decoderList.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("SelectedDecoder"));
        // When GridVisible hides the list, the indicator beneath it can be seen.
        decoderList.SetBinding(VisualElement.IsVisibleProperty, new Binding("GridVisible"));

        var header = new Grid
        {
            BackgroundColor = FindResource<Color>("MainAccentLightBackground"),
            RowDefinitions =
            {
                new RowDefinition { Height = new GridLength(35) }
            },
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            }
        };
        header.Children.Add(CreateHeaderLabel("Code", 0));
        header.Children.Add(CreateHeaderLabel("Name", 1));
        header.Children.Add(CreateHeaderLabel("Enabled", 2));
        header.Children.Add(CreateHeaderLabel("Edit", 3));
        // The header labels sit in four equal star columns, 0 to 3, in the order Code, Name,
        // Enabled, Edit.
        decoderList.Header = header;

        // The list calls CreateDecoderRow to build the row view for each item it realizes.
        decoderList.ItemTemplate = new DataTemplate(CreateDecoderRow);

        scrollView.Content = decoderList;
        content.Children.Add(scrollView);
        frame.Content = content;
        root.Children.Add(frame);

        var buttons = new HorizontalStackLayout { Margin = new Thickness(5) };
        Grid.SetRow(buttons, 1);

        var createButton = new Button
        {
            Text = "Create new",
            Margin = new Thickness(5, 0, 5, 0),
            Style = FindResource<Style>("ButtonInverted")
        };
        createButton.SetBinding(Button.CommandProperty, new Binding("CreateCommand"));
        buttons.Children.Add(createButton);

        var closeButton = new Button
        {
            Text = "Close",
            Margin = new Thickness(5, 0, 5, 0),
            Style = FindResource<Style>("ButtonInverted")
        };
        closeButton.SetBinding(Button.CommandProperty, new Binding("CloseCommand"));
        // The source is the page itself, so CloseCommand receives this BarcoderPage as its
        // parameter instead of the binding context.
        closeButton.SetBinding(Button.CommandParameterProperty, new Binding(".", source: this));
        buttons.Children.Add(closeButton);

        root.Children.Add(buttons);
        return root;
    }

    /// <summary>
    /// The label is placed in row 0 at the given column, so the caller only has to add it to the
    /// header grid.
    /// </summary>
    private Label CreateHeaderLabel(string text, int column)
    {
        var label = new Label
        {
            Margin = new Thickness(5),
            Text = text,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Style = FindResource<Style>("LabelGridHighlight")
        };
        Grid.SetColumn(label, column);
        Grid.SetRow(label, 0);
        return label;
    }

    /// <summary>
    /// A page-level resource wins over an application resource with the same key. Because of the
    /// short-circuit, the application dictionary is read only when the page lookup fails.
    /// </summary>
    private T FindResource<T>(string key)
    {
        if (Resources.TryGetValue(key, out var value) || Application.Current!.Resources.TryGetValue(key, out value))
        {
            // Nothing checks the type before this cast, so a resource stored under the key with a
            // type other than T throws InvalidCastException here.
            return (T)value;
        }

        throw new KeyNotFoundException($"Resource '{key}' not found.");
    }
}
