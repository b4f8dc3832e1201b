/*
 * Builds, in code, the view for one decoder header row: a frame whose background changes in the
 * Selected state. The frame holds a grid of four equal columns. The first three show the item's
 * Code, Name and Enabled values, and the fourth holds Edit, Test and Delete buttons. The labels
 * bind to the row item itself, while the buttons take their commands from the page's
 * BindingContext and pass the row item as the command parameter. Styles, the selection colour and
 * the converter are looked up by resource key.
 */
using CylaLia.Client.Net.Models.Barcoder;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Barcoder
{
    public partial class BarcoderPage : ContentPage
    {
        /// <summary>
        /// Each call builds a new, separate tree of views. Nothing is cached, so rows never share
        /// controls.
        /// </summary>
        private object LoadDecoderHeaderTemplate()
        {
            var frame = new Frame();
            // If the resource is not a Style, the cast throws.
            frame.Style = (Style)FindResource("CTFrame");
            frame.CornerRadius = 0f;

            // States are matched by name. "Normal" has no setters, so leaving "Selected" restores
            // the background the frame had before.
            var visualStateGroup = new VisualStateGroup { Name = "CommonStates" };
            var visualState = new VisualState { Name = "Normal" };
            visualStateGroup.States.Add(visualState);
            var visualState2 = new VisualState { Name = "Selected" };
            var setter = new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindResource("MainAccentLightBackground")
            };
            visualState2.Setters.Add(setter);
            visualStateGroup.States.Add(visualState2);
            var visualStateGroupList = new VisualStateGroupList();
            visualStateGroupList.Add(visualStateGroup);
            VisualStateManager.SetVisualStateGroups(frame, visualStateGroupList);

            var grid2 = new Grid();
            // There is one row, fixed at 45 units high. The four star columns each take a quarter
            // of the width.
            grid2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45.0) });
            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var label = new Label { Margin = new Thickness(5.0), VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, 0);
            // The binding path is relative to the frame's BindingContext, which is the row item.
            // Using nameof keeps the path in step with the property name.
            label.SetBinding(Label.TextProperty, new Binding(nameof(BarcodeDecoderHeader.Code)));
            grid2.Children.Add(label);

            var label2 = new Label { Margin = new Thickness(5.0), VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(label2, 1);
            Grid.SetRow(label2, 0);
            label2.SetBinding(Label.TextProperty, new Binding(nameof(BarcodeDecoderHeader.Name)));
            grid2.Children.Add(label2);

            var label3 = new Label
            {
                Margin = new Thickness(5.0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(label3, 2);
            Grid.SetRow(label3, 0);
            // Enabled is turned into display text by the converter stored under "btext".
            label3.SetBinding(Label.TextProperty,
                new Binding(nameof(BarcodeDecoderHeader.Enabled), converter: (IValueConverter)FindResource("btext")));
            grid2.Children.Add(label3);

            var grid = new Grid();
            // This grid sets no row, so it stays in row 0. Its three star columns split the last
            // quarter, so each button gets about a twelfth of the row's width.
            Grid.SetColumn(grid, 3);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var button = new Button { Margin = new Thickness(5.0), Text = "Edit" };
            Grid.SetColumn(button, 0);
            button.Style = (Style)FindResource("ButtonInverted");
            // Setting source to this resolves the command on the page's view model, not on the row
            // item. The "." path sends the row item as the parameter.
            button.SetBinding(Button.CommandProperty, new Binding("BindingContext.EditCommand", source: this));
            button.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(button);

            var button2 = new Button { Margin = new Thickness(5.0), Text = "Test" };
            Grid.SetColumn(button2, 1);
            button2.Style = (Style)FindResource("ButtonInverted");
            button2.SetBinding(Button.CommandProperty, new Binding("BindingContext.TestCommand", source: this));
            button2.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(button2);

            var button3 = new Button { Margin = new Thickness(5.0), Text = "Delete" };
            Grid.SetColumn(button3, 2);
            button3.Style = (Style)FindResource("ButtonInverted");
            button3.SetBinding(Button.CommandProperty, new Binding("BindingContext.DeleteCommand", source: this));
            button3.SetBinding(Button.CommandParameterProperty, new Binding("."));
            grid.Children.Add(button3);

            grid2.Children.Add(grid);
            frame.Content = grid2;

            return frame;
        }
    }
}
