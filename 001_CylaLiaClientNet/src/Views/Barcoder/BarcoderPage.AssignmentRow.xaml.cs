/*
 * Builds in code the visual tree for one assignment row: a styled frame holding a five-column grid
 * of four bound labels and an Edit/Delete button pair. LoadDataTemplate assembles the tree from
 * the label and button helpers. Each label binds to a path on the row's item, and each button
 * takes its command from the enclosing BarcoderPage's binding context.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderPage : ContentPage
{
    private sealed partial class AssignmentTemplates
    {
        internal sealed partial class AssignmentRowTemplate
        {
            internal object LoadDataTemplate()
            {
                var frame = new Frame { CornerRadius = 0f };
                // The style is a dynamic resource, so replacing the CTFrame entry later restyles
                // rows that already exist.
                frame.SetDynamicResource(VisualElement.StyleProperty, "CTFrame");

                // The group and state names are matched by string when the row is put into the
                // Normal or Selected state.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(new VisualState { Name = "Normal" });
                var selected = new VisualState { Name = "Selected" };
                // The selected colour is read once, when the row is built, not tracked as a
                // dynamic resource; a missing key gives the setter a null value.
                selected.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = FindAppResource("MainAccentLightBackground")
                });
                commonStates.States.Add(selected);
                VisualStateManager.SetVisualStateGroups(frame, new VisualStateGroupList { commonStates });

                // One fixed 45-unit row with five equal star columns; columns 0 to 3 hold the
                // labels and column 4 holds the buttons.
                var grid = new Grid
                {
                    RowDefinitions = { new RowDefinition(new GridLength(45d)) },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Star)
                    }
                };

                grid.Add(CreateAssignmentLabel("Code"), 0, 0);
                // A dotted path binds through the nested object on the row's item.
                grid.Add(CreateAssignmentLabel("WMSTransactionCombo.TransactionDescription"), 1, 0);
                grid.Add(CreateAssignmentLabel("WMSFormId"), 2, 0);
                grid.Add(CreateAssignmentLabel("BarcodeDecoderName"), 3, 0);

                var buttons = new Grid
                {
                    RowDefinitions = { new RowDefinition(GridLength.Star) },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Star)
                    }
                };
                buttons.Add(CreateAssignmentButton("Edit", "BindingContext.EditAssignmentCommand"), 0, 0);
                buttons.Add(CreateAssignmentButton("Delete", "BindingContext.DeleteAssignmentCommand"), 1, 0);
                grid.Add(buttons, 4, 0);

                frame.Content = grid;
                return frame;
            }

            private static Label CreateAssignmentLabel(string path)
            {
                var label = new Label
                {
                    Margin = new Thickness(5d),
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            private static Button CreateAssignmentButton(string text, string commandPath)
            {
                var button = new Button
                {
                    Margin = new Thickness(5d),
                    Text = text
                };
                button.SetDynamicResource(VisualElement.StyleProperty, "ButtonInverted");
                // The row's own binding context is its item, so FindAncestor walks up to the
                // BarcoderPage and the path reads the command from the page's binding context.
                button.SetBinding(Button.CommandProperty, new Binding(commandPath,
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(BarcoderPage))));
                // "." binds to the row item itself, so the command receives the assignment it acts
                // on.
                button.SetBinding(Button.CommandParameterProperty, new Binding("."));
                return button;
            }

            private static object FindAppResource(string key)
            {
                // Returns null when there is no current application or the key is absent.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }

                return null;
            }
        }
    }
}
