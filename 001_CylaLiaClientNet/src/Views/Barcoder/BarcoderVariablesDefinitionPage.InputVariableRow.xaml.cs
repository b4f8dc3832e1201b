/*
 * Builds in code the row template for the page's list of barcode variables. Each row is a framed,
 * one-row grid holding a name entry, a GS1 picker, a pass-to-output checkbox and a delete button.
 * Fields of the variable bind to the row's own BindingContext. The GS1 option list and the delete
 * command bind through the page's BindingContext instead.
 */
using CommunityToolkit.Maui.Extensions;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Controls;
using CylaLia.Client.Net.Tools;
using Microsoft.Maui.Controls.Shapes;
using MauiPopup.Views;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderVariablesDefinitionPage : ContentPage
{
    public DataTemplate ShowVariablesTemplate
    {
        get
        {
            // A new template is built on each get, and its resources are looked up by key when a
            // row is created, so a missing key gives null at that point rather than at page load.
            return new DataTemplate(() =>
            {
                // The row is 45 units high, and the three star columns share what is left after
                // the fixed 160-wide button column. For example, a 760-wide row leaves 600 to
                // split, so each star column gets 200.
                var grid = new Grid()
                {
                    RowDefinitions =
                    {
                        new RowDefinition(){ Height = new GridLength(45) },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition{Width = GridLength.Star},
                        new ColumnDefinition{Width = GridLength.Star},
                        new ColumnDefinition{Width = GridLength.Star},
                        new ColumnDefinition{Width = new GridLength(160)},
                    },
                };

                var nameEntry = new Entry
                {
                    Margin=new Thickness(5),
                    VerticalOptions=LayoutOptions.Center,
                    TextColor=(Color)FindResource("TextColor"),
                    BackgroundColor= (Color)FindResource("BackgroundColor"),
                };
                // Two-way, so edits in the entry are written back to the variable's Name.
                nameEntry.SetBinding(Entry.TextProperty, new Binding(nameof(BarcodeVariable.Name), BindingMode.TwoWay));
                // The variable's Id, passed through barConverter, decides whether the entry is
                // enabled. The picker, checkbox and delete button apply the same converter to Id,
                // so all four controls follow one rule.
                nameEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(BarcodeVariable.Id), converter: (IValueConverter)FindResource("barConverter")));
                grid.Add(nameEntry, 0, 0);

                var gs1Picker = new Picker
                {
                    Margin=new Thickness(5),
                    VerticalOptions=LayoutOptions.Center,
                    HorizontalOptions=LayoutOptions.Center,
                    Style=(Style)FindResource("PickerBlue"),
                    ItemDisplayBinding = new Binding("."),
                };
                // The row's BindingContext is the variable itself, so the page-level GS1Values
                // list is reached by using the page as the binding source.
                gs1Picker.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.GS1Values", BindingMode.OneWay, source: this));
                // Two-way, so the chosen option is written back to the variable's GS1 property.
                gs1Picker.SetBinding(Picker.SelectedItemProperty, new Binding("GS1", BindingMode.TwoWay));
                gs1Picker.SetBinding(VisualElement.IsEnabledProperty, new Binding("Id", BindingMode.OneWay, (IValueConverter)FindResource("barConverter")));
                grid.Add(gs1Picker, 1, 0);

                var passToOutputCheckBox = new CheckBox
                {
                    Margin=new Thickness(5),
                    VerticalOptions=LayoutOptions.Center,
                    HorizontalOptions=LayoutOptions.Center
                };
                passToOutputCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(BarcodeVariable.PassToOutput)));
                passToOutputCheckBox.SetBinding(VisualElement.IsEnabledProperty, new Binding("Id", converter: (IValueConverter)FindResource("barConverter")));
                grid.Add(passToOutputCheckBox, 2, 0);

                var deleteButton = new Button
                {
                    Text="Delete",
                    Margin=new Thickness(5),
                    Style=(Style)FindResource("ButtonInverted")
                };
                deleteButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DeleteVariableCommand", BindingMode.OneWay, source: this));
                // Binding to "." passes the variable shown in this row to the command as its
                // parameter.
                deleteButton.SetBinding(Button.CommandParameterProperty, new Binding(".", BindingMode.OneWay));
                // Here the converter's result controls the button's visibility rather than whether
                // it is enabled.
                deleteButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Id", converter: (IValueConverter)FindResource("barConverter")));
                grid.Add(deleteButton, 3, 0);

                // CornerRadius is set locally, so it takes precedence over any radius the CTFrame
                // style sets.
                return new Frame()
                {
                    Style = (Style)FindResource("CTFrame"),
                    CornerRadius = 0,
                    Content = grid
                };
            });
        }
    }
}
