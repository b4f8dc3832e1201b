/*
 * Builds the barcoder page's assignment section in code: a filter bar, a list of decoder
 * assignments with a column header, and a button bar, stacked in one grid and returned for the
 * caller to place. Nearly every control binds by property name to the view model in the inherited
 * BindingContext, so that object must expose Transactions, TransactionFilter, WMSFormIdFilter,
 * LoadAssignmentDataCommand, IsBusy, DecoderAssignments, SelectedDecoder, GridVisible,
 * CreateAssignmentCommand and CloseCommand. The caller supplies the row template, and each call
 * creates a fresh set of controls.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Controls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderPage : ContentPage
{
    // Filter bar, decoder assignment list and the button bar below it.
    private View CreateAssignmentsLayout(DataTemplate assignmentItemTemplate)
    {
        // The filter bar and button bar take only the height they need, and the Star middle row
        // gives the list all the remaining height.
        var layout = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star)
            }
        };

        // Filters
        var filterFrame = new Frame
        {
            Style = (Style)FindResource("CTFrame"),
            Margin = new Thickness(10, 0, 10, 0)
        };
        Grid.SetColumnSpan(filterFrame, 2);

        // Row 0 holds only the heading, and row 1 holds label and field pairs. The two fields are
        // fixed at 250 wide, and the final Star column takes the leftover width so the controls
        // stay packed to the left.
        var filterGrid = new Grid
        {
            RowSpacing = 10,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(new GridLength(250)),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(new GridLength(250)),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            }
        };

        filterGrid.Add(new Label
        {
            Text = "Filters",
            Margin = new Thickness(10, 5, 5, 5),
            VerticalOptions = LayoutOptions.Center
        }, 0, 0);

        filterGrid.Add(new Label
        {
            Text = "WMS Transction",
            Margin = new Thickness(10, 5, 5, 5),
            VerticalOptions = LayoutOptions.Center
        }, 0, 1);

        var transactionPicker = new Picker
        {
            Margin = new Thickness(5),
            Style = (Style)FindResource("PickerBlue")
        };
        // This binding names the page as its source and goes through BindingContext explicitly.
        // The other bindings use bare paths that resolve against whatever BindingContext the
        // control inherits.
        transactionPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.Transactions", source: this));
        transactionPicker.ItemDisplayBinding = new Binding(".");
        // Picker.SelectedItem binds two-way by default, so choosing a transaction writes it back
        // to TransactionFilter.
        transactionPicker.SetBinding(Picker.SelectedItemProperty, "TransactionFilter");
        filterGrid.Add(transactionPicker, 1, 1);

        filterGrid.Add(new Label
        {
            Text = "WMS Form Id",
            Margin = new Thickness(5),
            VerticalOptions = LayoutOptions.Center
        }, 2, 1);

        var formIdEntry = new CT_Entry
        {
            Margin = new Thickness(5),
            WidthRequest = 250
        };
        formIdEntry.SetBinding(CT_Entry.TextProperty, "WMSFormIdFilter");
        filterGrid.Add(formIdEntry, 3, 1);

        var filterButton = new Button
        {
            Text = "Filter",
            Margin = new Thickness(5)
        };
        // The button sends no parameter, so the filter values reach the command only through the
        // TransactionFilter and WMSFormIdFilter bindings above.
        filterButton.SetBinding(Button.CommandProperty, "LoadAssignmentDataCommand");
        filterGrid.Add(filterButton, 4, 1);

        filterFrame.Content = filterGrid;
        layout.Add(filterFrame, 0, 0);

        // Assignment list
        var listFrame = new Frame
        {
            Style = (Style)FindResource("CTFrame"),
            CornerRadius = 0f,
            Margin = new Thickness(10)
        };

        var listGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            }
        };

        var busyIndicator = new ActivityIndicator
        {
            Margin = new Thickness(40)
        };
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
        Grid.SetColumnSpan(busyIndicator, 2);
        // The indicator and the scroll view share cell (0,0). The indicator is added first, so the
        // scroll view is drawn on top of it.
        listGrid.Add(busyIndicator, 0, 0);

        var scrollView = new ScrollView
        {
            Margin = new Thickness(10)
        };
        Grid.SetColumnSpan(scrollView, 2);

        var assignmentsView = new CollectionView
        {
            SelectionMode = SelectionMode.Single
        };
        assignmentsView.SetBinding(ItemsView.ItemsSourceProperty, "DecoderAssignments");
        assignmentsView.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedDecoder");
        // The header is set as the CollectionView's own Header, so hiding the view through
        // GridVisible hides the headings along with the rows.
        assignmentsView.SetBinding(VisualElement.IsVisibleProperty, "GridVisible");

        var headerGrid = new Grid
        {
            BackgroundColor = (Color)FindResource("MainAccentLightBackground"),
            RowDefinitions =
            {
                new RowDefinition(new GridLength(35))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };

        // The loop index is both the title index and the column, so the five titles map onto the
        // five Star columns in order. Adding a title also needs another ColumnDefinition, or the
        // extra label has no column of its own.
        var headerTitles = new[] { "Code", "WMS Transaction", "Form Id", "Decoder name", "Action" };
        for (var column = 0; column < headerTitles.Length; column++)
        {
            headerGrid.Add(new Label
            {
                Margin = new Thickness(5),
                Text = headerTitles[column],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("LabelGridHighlight")
            }, column, 0);
        }

        assignmentsView.Header = headerGrid;
        // Each row is built from the caller's template. Nothing here ties that template's column
        // widths to the header's five equal columns.
        assignmentsView.ItemTemplate = assignmentItemTemplate;

        scrollView.Content = assignmentsView;
        listGrid.Add(scrollView, 0, 0);

        listFrame.Content = listGrid;
        layout.Add(listFrame, 0, 1);

        // Buttons
        var buttonBar = new HorizontalStackLayout
        {
            Margin = new Thickness(5)
        };

        var createButton = new Button
        {
            Text = "Create new",
            Margin = new Thickness(5, 0, 5, 0),
            Style = (Style)FindResource("ButtonInverted")
        };
        createButton.SetBinding(Button.CommandProperty, "CreateAssignmentCommand");
        buttonBar.Add(createButton);

        var closeButton = new Button
        {
            Text = "Close",
            Margin = new Thickness(5, 0, 5, 0),
            Style = (Style)FindResource("ButtonInverted")
        };
        closeButton.SetBinding(Button.CommandProperty, "CloseCommand");
        // CloseCommand receives the page itself as its parameter, because the "." path is resolved
        // against source: this rather than against the view model.
        closeButton.SetBinding(Button.CommandParameterProperty, new Binding(".", source: this));
        buttonBar.Add(closeButton);

        layout.Add(buttonBar, 0, 2);

        // The layout is returned without being attached anywhere, so it shows only once the caller
        // adds it to the page.
        return layout;
    }
}
