/*
 * Builds, in code, the template for each row of a variables list: a frame around a one-row grid
 * holding a name entry, a GS1 picker, a pass-to-output checkbox and a delete button. Most controls
 * bind to the row's own item, while the picker's choices and the delete command come from the
 * page's binding context, reached through source: this.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderVariablesDefinitionPage : ContentPage
{
    private DataTemplate CreateVariableRowTemplate()
    {
        // The factory runs once for each row created, so every row gets its own controls and its
        // own resource lookups.
        return new DataTemplate(() =>
        {
            var frame = new Frame
            {
                Style = (Style)FindResource("CTFrame"),
                CornerRadius = 0
            };

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition(new GridLength(45)));
            // The two star columns split equally whatever width is left after the two fixed
            // 160-unit columns.
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(160)));
            grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(160)));

            var nameEntry = new Entry
            {
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center
            };
            nameEntry.SetBinding(Entry.TextProperty, new Binding("Name", BindingMode.TwoWay));
            nameEntry.TextColor = (Color)FindResource("TextColor");
            nameEntry.BackgroundColor = (Color)FindResource("BackgroundColor");
            grid.Add(nameEntry, 0, 0);

            var gs1Picker = new Picker
            {
                Margin = new Thickness(5),
                Style = (Style)FindResource("PickerBlue"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // With the page as source, this path reads the page view model's GS1Values, so all
            // rows share one list of choices. The selected value still binds to the row item's
            // GS1.
            gs1Picker.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.GS1Values", source: this));
            gs1Picker.ItemDisplayBinding = new Binding(".");
            gs1Picker.SetBinding(Picker.SelectedItemProperty, new Binding("GS1"));
            grid.Add(gs1Picker, 1, 0);

            var passToOutputCheckBox = new CheckBox
            {
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            passToOutputCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("PassToOutput"));
            grid.Add(passToOutputCheckBox, 2, 0);

            var deleteButton = new Button
            {
                Text = "Delete",
                Margin = new Thickness(5),
                Style = (Style)FindResource("ButtonInverted")
            };
            // The command lives on the page view model rather than the row. The "." parameter
            // hands it this row's item, which tells the command which variable to delete.
            deleteButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DeleteVariableCommand", source: this));
            deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Add(deleteButton, 3, 0);

            frame.Content = grid;
            return frame;
        });
    }
}
