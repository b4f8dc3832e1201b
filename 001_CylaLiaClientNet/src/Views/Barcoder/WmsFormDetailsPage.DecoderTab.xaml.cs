/*
 * Builds the decoder tab of the form details page in code and returns it as a styled frame holding
 * one grid of labels, read-only entries, buttons, a barcode editor and two lists. Every control
 * gets its data and commands through bindings by path name against the inherited BindingContext.
 * That context must therefore expose Decoder.Code, Decoder.Name, Barcode, CurrentCursorPosition,
 * AllOutputs, TestErrors, OpenAssignmentCommand, InsertGSSeparatorCommand and RunTestCommand.
 * Styles and colors are looked up by key through FindResource, first on the page and then on the
 * application.
 */
using CylaLia.Client.Net.Views.Controls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class WmsFormDetailsPage : ContentPage
{
    /// <summary>
    /// Returns null when neither the page nor the application has the key. If the key exists with a
    /// different type, the caller's cast throws instead.
    /// </summary>
    private object FindResource(string key)
    {
        // Page-level resources are checked first, so they shadow application resources that use
        // the same key.
        if (Resources.TryGetValue(key, out var value))
            return value;
        // Application.Current is null-checked before its dictionary is read, so a missing
        // application falls through to null instead of throwing.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    private Frame CreateDecoderFrame()
    {
        var frame = new Frame
        {
            Style = (Style)FindResource("CTFrame"),
            Margin = new Thickness(10)
        };

        var grid = new Grid
        {
            BackgroundColor = (Color)FindResource("BackgroundColor")
        };
        // Two equal-width columns: captions go on the left, and values or the second button go on
        // the right.
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        // Ten rows in order: code, name, assign buttons, barcode caption, barcode input, test
        // button, outputs caption, outputs list, errors caption, errors list. Only the two list
        // rows are star-sized, so they share the height left after the auto rows.
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        // The outputs list gets 2* against 1* for the errors list. With 300 units of height left
        // over, outputs receive 200 and errors 100.
        grid.RowDefinitions.Add(new RowDefinition(new GridLength(2, GridUnitType.Star)));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Star));

        var codeLabel = new Label
        {
            Text = "Current Decoder Code",
            Margin = new Thickness(5),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(codeLabel, 0);
        Grid.SetColumn(codeLabel, 0);
        grid.Children.Add(codeLabel);

        var codeEntry = new CT_Entry
        {
            VerticalOptions = LayoutOptions.Center,
            BackgroundColor = (Color)FindResource("BackgroundColor"),
            Margin = new Thickness(5)
        };
        // The entry is bound to a path under Decoder and set read-only, so it only displays the
        // current decoder and cannot edit it.
        codeEntry.SetBinding(CT_Entry.TextProperty, "Decoder.Code");
        codeEntry.SetValue(CT_Entry.IsReadOnlyProperty, true);
        Grid.SetRow(codeEntry, 0);
        Grid.SetColumn(codeEntry, 1);
        grid.Children.Add(codeEntry);

        var nameLabel = new Label
        {
            Text = "Current Decoder Name",
            Margin = new Thickness(5),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(nameLabel, 1);
        Grid.SetColumn(nameLabel, 0);
        grid.Children.Add(nameLabel);

        var nameEntry = new CT_Entry
        {
            VerticalOptions = LayoutOptions.Center,
            BackgroundColor = (Color)FindResource("BackgroundColor"),
            Margin = new Thickness(5)
        };
        nameEntry.SetBinding(CT_Entry.TextProperty, "Decoder.Name");
        nameEntry.SetValue(CT_Entry.IsReadOnlyProperty, true);
        Grid.SetRow(nameEntry, 1);
        Grid.SetColumn(nameEntry, 1);
        grid.Children.Add(nameEntry);

        // Both assign buttons bind to the same OpenAssignmentCommand. Only the string
        // CommandParameter, "Transaction" here and "FormId" on the next button, tells the command
        // which assignment to open.
        var assignTransactionButton = new Button
        {
            Text = "Assign decoder: transaction",
            Style = (Style)FindResource("ButtonInverted"),
            Margin = new Thickness(5),
            CommandParameter = "Transaction"
        };
        assignTransactionButton.SetBinding(Button.CommandProperty, "OpenAssignmentCommand");
        Grid.SetRow(assignTransactionButton, 2);
        Grid.SetColumn(assignTransactionButton, 0);
        grid.Children.Add(assignTransactionButton);

        var assignScreenButton = new Button
        {
            Text = "Assign decoder: screen",
            Style = (Style)FindResource("ButtonInverted"),
            Margin = new Thickness(5),
            CommandParameter = "FormId"
        };
        assignScreenButton.SetBinding(Button.CommandProperty, "OpenAssignmentCommand");
        Grid.SetRow(assignScreenButton, 2);
        Grid.SetColumn(assignScreenButton, 1);
        grid.Children.Add(assignScreenButton);

        var barcodeLabel = new Label
        {
            Text = "Enter barcode",
            Margin = new Thickness(5),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(barcodeLabel, 3);
        Grid.SetColumn(barcodeLabel, 0);
        grid.Children.Add(barcodeLabel);

        // A nested grid spans both outer columns. The editor takes the star width, and the GS
        // button takes only the width it needs at the right.
        var barcodeGrid = new Grid();
        barcodeGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        barcodeGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        barcodeGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        Grid.SetRow(barcodeGrid, 4);
        Grid.SetColumn(barcodeGrid, 0);
        Grid.SetColumnSpan(barcodeGrid, 2);

        var barcodeEditor = new CT_Editor
        {
            StyleId = "barcodeEditor",
            Margin = new Thickness(5)
        };
        barcodeEditor.SetBinding(CT_Editor.TextProperty, "Barcode");
        // Besides the text, the editor's cursor position is bound, so the view model can see where
        // the caret is in the barcode.
        barcodeEditor.SetBinding(CT_Editor.EntryCursorPositionProperty, "CurrentCursorPosition");
        Grid.SetRow(barcodeEditor, 0);
        Grid.SetColumn(barcodeEditor, 0);

        // Unlike the other buttons, this one passes the editor control itself as the
        // CommandParameter, so InsertGSSeparatorCommand receives the control and not a string.
        var gsButton = new Button
        {
            Text = "GS",
            Style = (Style)FindResource("ButtonInverted"),
            HorizontalOptions = LayoutOptions.End,
            CommandParameter = barcodeEditor,
            Margin = new Thickness(5)
        };
        gsButton.SetBinding(Button.CommandProperty, "InsertGSSeparatorCommand");
        Grid.SetRow(gsButton, 0);
        Grid.SetColumn(gsButton, 1);

        barcodeGrid.Children.Add(gsButton);
        barcodeGrid.Children.Add(barcodeEditor);
        grid.Children.Add(barcodeGrid);

        // The test button has no CommandParameter, so RunTestCommand works only from the bound
        // view model state.
        var testButton = new Button
        {
            Text = "Test barcode",
            Style = (Style)FindResource("ButtonInverted"),
            Margin = new Thickness(5)
        };
        testButton.SetBinding(Button.CommandProperty, "RunTestCommand");
        Grid.SetRow(testButton, 5);
        Grid.SetColumn(testButton, 0);
        grid.Children.Add(testButton);

        var outputsLabel = new Label
        {
            Text = "Test outputs",
            Margin = new Thickness(5)
        };
        Grid.SetRow(outputsLabel, 6);
        Grid.SetColumn(outputsLabel, 0);
        grid.Children.Add(outputsLabel);

        var outputsHeader = new Grid
        {
            BackgroundColor = (Color)FindResource("MainAccentLightBackground")
        };
        // The header row is fixed at 35 units and has three equal columns for Name, Gs1 and Value.
        // CreateOutputItem's rows need to use the same three-column split to line up under it.
        outputsHeader.RowDefinitions.Add(new RowDefinition(new GridLength(35)));
        outputsHeader.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        outputsHeader.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        outputsHeader.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        outputsHeader.Children.Add(CreateHeaderLabel("Name", 0));
        outputsHeader.Children.Add(CreateHeaderLabel("Gs1", 1));
        outputsHeader.Children.Add(CreateHeaderLabel("Value", 2));

        // The header grid is set as the CollectionView's own Header, so it is part of the list
        // content and not a separate row of the outer grid.
        var outputsView = new CollectionView
        {
            Margin = new Thickness(5),
            Header = outputsHeader,
            ItemTemplate = new DataTemplate(CreateOutputItem)
        };
        outputsView.SetBinding(ItemsView.ItemsSourceProperty, "AllOutputs");
        Grid.SetRow(outputsView, 7);
        Grid.SetColumn(outputsView, 0);
        Grid.SetColumnSpan(outputsView, 2);
        grid.Children.Add(outputsView);

        var errorsLabel = new Label
        {
            Text = "Errors",
            Margin = new Thickness(5),
            Style = (Style)FindResource("LabelQuestion"),
            HorizontalOptions = LayoutOptions.Start
        };
        Grid.SetRow(errorsLabel, 8);
        Grid.SetColumn(errorsLabel, 0);
        grid.Children.Add(errorsLabel);

        // The errors list has no header, and each entry is rendered by CreateErrorItem.
        var errorsView = new CollectionView
        {
            Margin = new Thickness(5),
            ItemTemplate = new DataTemplate(CreateErrorItem)
        };
        errorsView.SetBinding(ItemsView.ItemsSourceProperty, "TestErrors");
        Grid.SetRow(errorsView, 9);
        Grid.SetColumn(errorsView, 0);
        Grid.SetColumnSpan(errorsView, 2);
        grid.Children.Add(errorsView);

        // The frame is not attached to the page here; the caller must place the returned frame in
        // the tab layout.
        frame.Content = grid;
        return frame;
    }

    /// <summary>
    /// Builds one centred, highlighted caption for the outputs header. It always sits in row 0, and
    /// the column index picks its position among the three header columns.
    /// </summary>
    private Label CreateHeaderLabel(string text, int column)
    {
        var label = new Label
        {
            Margin = new Thickness(5),
            Text = text,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Style = (Style)FindResource("LabelGridHighlight")
        };
        Grid.SetColumn(label, column);
        Grid.SetRow(label, 0);
        return label;
    }
}
