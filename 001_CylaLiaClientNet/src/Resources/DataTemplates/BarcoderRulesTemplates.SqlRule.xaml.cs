/*
 * Builds the view tree for editing one SQL barcode rule: a grid whose left side shows the rule's
 * own fields and whose right side stacks an input-variable list over an output-variable list. Rule
 * fields bind by plain paths against the item's binding context. Variable lists, pickers and
 * commands bind through PageBinding to the nearest ancestor context of type
 * BarcoderEditRulePageViewModel. Styles and colors come from GetResource, which checks root before
 * the application resources. The root field must be set before LoadDataTemplate runs, because the
 * resource lookups, the Loaded handler and both row templates all use it.
 */
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Resources.DataTemplates
{
    public partial class BarcoderRulesTemplates
    {
        private sealed partial class SqlRuleTemplate
        {
            /// <summary>
            /// Builds a new, separate tree on each call. It returns object so the method group fits
            /// the DataTemplate constructor, the same way the row templates are passed below.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Two equal star rows give the input and output frames half the height each.
                var rootGrid = new Grid();
                rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
                rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
                // A 6:4 star split gives the rule details 60% of the width and the variable lists
                // 40%. For example, 1000 px wide gives 600 px and 400 px.
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(6, GridUnitType.Star)));
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(4, GridUnitType.Star)));

                // Input variables
                var inputFrame = new Frame
                {
                    Style = (Style)GetResource("CTFrame"),
                    CornerRadius = 0f,
                    Margin = new Thickness(0, 10, 10, 10)
                };
                // The input frame takes the right column, top row. The output frame takes row 1 of
                // the same column, and the rule grid spans both rows on the left.
                Grid.SetColumn(inputFrame, 1);
                Grid.SetRow(inputFrame, 0);

                // The title and action rows size to their content, so the list in the star row
                // gets whatever height is left.
                var inputGrid = new Grid();
                inputGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                inputGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
                inputGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                inputGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

                var inputTitle = new Label
                {
                    Text = "Input variables",
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetRow(inputTitle, 0);
                inputGrid.Children.Add(inputTitle);

                var inputVariables = new CollectionView();
                Grid.SetRow(inputVariables, 1);
                // The list's items come from the page view model, not from the rule bound to this
                // template.
                inputVariables.SetBinding(ItemsView.ItemsSourceProperty, PageBinding("MultipleInputVariables"));

                // A header grid can have only one parent, so each list builds its own through
                // CreateHeaderGrid.
                var inputHeader = CreateHeaderGrid();
                inputHeader.Children.Add(CreateHeaderLabel("Variable", 0));
                inputHeader.Children.Add(CreateHeaderLabel("Test value", 1));
                inputHeader.Children.Add(CreateHeaderLabel("Action", 2));
                inputVariables.Header = inputHeader;

                // Passes root on so the row template resolves the same resources and handlers.
                var inputItemTemplate = new SqlInputRowTemplate { root = root };
                // The row template's method runs once for each item the list shows.
                inputVariables.ItemTemplate = new DataTemplate(inputItemTemplate.LoadDataTemplate);
                inputGrid.Children.Add(inputVariables);

                var inputActions = new HorizontalStackLayout { Margin = new Thickness(5) };
                Grid.SetRow(inputActions, 2);
                Grid.SetColumn(inputActions, 0);

                var newInputButton = new Button
                {
                    Text = "New",
                    Margin = new Thickness(5),
                    Style = (Style)GetResource("ButtonInverted")
                };
                newInputButton.SetBinding(Button.CommandProperty, PageBinding("NewInputVariableCommand"));
                inputActions.Children.Add(newInputButton);

                var inputPicker = new Picker
                {
                    Margin = new Thickness(5),
                    Style = (Style)GetResource("PickerBlue")
                };
                inputPicker.SetBinding(Picker.ItemsSourceProperty, PageBinding("AvailableInputVariables", BindingMode.OneWay));
                // The "." path displays each item itself as its picker text.
                inputPicker.ItemDisplayBinding = new Binding(".");
                // TwoWay, so the pick is written to SelectedNewInputVariable and the New command
                // can read it.
                inputPicker.SetBinding(Picker.SelectedItemProperty, PageBinding("SelectedNewInputVariable", BindingMode.TwoWay));
                inputPicker.VerticalOptions = LayoutOptions.Center;
                inputActions.Children.Add(inputPicker);
                inputGrid.Children.Add(inputActions);

                inputFrame.Content = inputGrid;
                rootGrid.Children.Add(inputFrame);

                // Rule details
                var ruleGrid = new Grid();
                // The rule grid sits in column 0 and spans both root rows, so it runs the full
                // height beside the two frames.
                Grid.SetColumn(ruleGrid, 0);
                Grid.SetRow(ruleGrid, 0);
                Grid.SetRowSpan(ruleGrid, 2);
                // Rows 0–4 fit the captions, switches and query caption. Row 5 (2*) holds the
                // query editor, row 6 the test button, and row 7 (1*) the result. Leftover height
                // splits 2:1; for example, 300 px gives 200 px to the query and 100 px to the
                // result.
                ruleGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                ruleGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                ruleGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                ruleGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                ruleGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                ruleGrid.RowDefinitions.Add(new RowDefinition(new GridLength(2, GridUnitType.Star)));
                ruleGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                ruleGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
                ruleGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
                ruleGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

                // CreateCaptionLabel always places its label in column 0, with the value control
                // in column 1 of the same row.
                ruleGrid.Children.Add(CreateCaptionLabel("Rule type:", 0));

                var ruleTypeLabel = new Label
                {
                    FontFamily = "NunitoSansBold",
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5)
                };
                Grid.SetRow(ruleTypeLabel, 0);
                Grid.SetColumn(ruleTypeLabel, 1);
                // No mode is given, so the label uses its Text default and only displays the rule
                // type.
                ruleTypeLabel.SetBinding(Label.TextProperty, new Binding(nameof(BarcodeSQLRule.RuleType)));
                ruleGrid.Children.Add(ruleTypeLabel);

                ruleGrid.Children.Add(CreateCaptionLabel("Name", 1));

                var nameEntry = new CT_Entry();
                Grid.SetRow(nameEntry, 1);
                Grid.SetColumn(nameEntry, 1);
                // TwoWay writes each edit back to the rule's Name.
                nameEntry.SetBinding(CT_Entry.TextProperty, new Binding(nameof(BarcodeSQLRule.Name), BindingMode.TwoWay));
                nameEntry.Margin = new Thickness(5);
                // The entry's Loaded event goes to root's handler. This is why root must be
                // assigned before the template is built.
                nameEntry.Loaded += root.CT_Entry_Loaded;
                ruleGrid.Children.Add(nameEntry);

                ruleGrid.Children.Add(CreateCaptionLabel("Enabled", 2));

                var enabledSwitch = new Switch();
                Grid.SetRow(enabledSwitch, 2);
                Grid.SetColumn(enabledSwitch, 1);
                enabledSwitch.SetBinding(Switch.IsToggledProperty, new Binding(nameof(BarcodeSQLRule.Enabled), BindingMode.TwoWay));
                // GetResource throws if the key is missing, and the cast fails if the resource is
                // not a Color.
                enabledSwitch.ThumbColor = (Color)GetResource("MainAccent");
                enabledSwitch.Margin = new Thickness(5);
                enabledSwitch.HorizontalOptions = LayoutOptions.Start;
                ruleGrid.Children.Add(enabledSwitch);

                ruleGrid.Children.Add(CreateCaptionLabel("Stop processing more rules on failure", 3));

                var stopOnFailureSwitch = new Switch();
                Grid.SetRow(stopOnFailureSwitch, 3);
                Grid.SetColumn(stopOnFailureSwitch, 1);
                // TwoWay, so toggling writes back to StopProcessingNextOnFailure.
                stopOnFailureSwitch.SetBinding(Switch.IsToggledProperty, new Binding(nameof(BarcodeSQLRule.StopProcessingNextOnFailure), BindingMode.TwoWay));
                stopOnFailureSwitch.ThumbColor = (Color)GetResource("MainAccent");
                stopOnFailureSwitch.Margin = new Thickness(5);
                stopOnFailureSwitch.HorizontalOptions = LayoutOptions.Start;
                ruleGrid.Children.Add(stopOnFailureSwitch);

                var queryCaption = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5),
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Query\nYou can use Input variable value as @VariableName.\nQuery should return one row with column names matching Output variable names."
                };
                // The caption spans both columns so its three lines are not squeezed into half the
                // width.
                Grid.SetRow(queryCaption, 4);
                Grid.SetColumn(queryCaption, 0);
                Grid.SetColumnSpan(queryCaption, 2);
                ruleGrid.Children.Add(queryCaption);

                var queryEditor = new CT_Editor();
                Grid.SetRow(queryEditor, 5);
                Grid.SetColumn(queryEditor, 0);
                // The editor spans both columns in the 2* row, taking the largest share of spare
                // height.
                Grid.SetColumnSpan(queryEditor, 2);
                // The query editor keeps the default binding mode.
                queryEditor.SetBinding(CT_Editor.TextProperty, new Binding(nameof(BarcodeSQLRule.Query)));
                queryEditor.Margin = new Thickness(5);
                ruleGrid.Children.Add(queryEditor);

                var testQueryButton = new Button
                {
                    Text = "Test Query",
                    Style = (Style)GetResource("ButtonInverted"),
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(5)
                };
                Grid.SetRow(testQueryButton, 6);
                Grid.SetColumn(testQueryButton, 0);
                // The command comes from the page view model. Its result is shown through the
                // QueryResult binding in row 7.
                testQueryButton.SetBinding(Button.CommandProperty, PageBinding("TestQueryCommand"));
                ruleGrid.Children.Add(testQueryButton);

                var queryResultEditor = new CT_Editor();
                Grid.SetRow(queryResultEditor, 7);
                Grid.SetColumn(queryResultEditor, 0);
                Grid.SetColumnSpan(queryResultEditor, 2);
                // OneWay together with read-only makes the result display-only; nothing typed
                // there reaches QueryResult.
                queryResultEditor.SetBinding(CT_Editor.TextProperty, new Binding(nameof(BarcodeSQLRule.QueryResult), BindingMode.OneWay));
                queryResultEditor.SetValue(CT_Editor.IsReadOnlyProperty, true);
                queryResultEditor.Margin = new Thickness(5);
                ruleGrid.Children.Add(queryResultEditor);

                rootGrid.Children.Add(ruleGrid);

                // Output variables
                var outputFrame = new Frame
                {
                    Style = (Style)GetResource("CTFrame"),
                    CornerRadius = 0f,
                    Margin = new Thickness(0, 10, 10, 10)
                };
                // Placed under the input frame, in the bottom row of the right column.
                Grid.SetColumn(outputFrame, 1);
                Grid.SetRow(outputFrame, 1);

                var outputGrid = new Grid();
                outputGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                outputGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
                outputGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                outputGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

                var outputTitle = new Label
                {
                    Text = "Output variables",
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetRow(outputTitle, 0);
                outputGrid.Children.Add(outputTitle);

                var outputVariables = new CollectionView();
                Grid.SetRow(outputVariables, 1);
                // Like the input list, the items come from the page view model.
                outputVariables.SetBinding(ItemsView.ItemsSourceProperty, PageBinding("MultipleOutputVariables"));

                // The header reuses the three-column grid but fills only columns 0 and 2, so
                // Action lines up with the input list's Action column and column 1 stays empty.
                var outputHeader = CreateHeaderGrid();
                outputHeader.Children.Add(CreateHeaderLabel("Variable", 0));
                outputHeader.Children.Add(CreateHeaderLabel("Action", 2));
                outputVariables.Header = outputHeader;

                // Gets the same root as the input row template.
                var outputItemTemplate = new SqlOutputRowTemplate { root = root };
                outputVariables.ItemTemplate = new DataTemplate(outputItemTemplate.LoadDataTemplate);
                outputGrid.Children.Add(outputVariables);

                var outputActions = new HorizontalStackLayout { Margin = new Thickness(5) };
                Grid.SetRow(outputActions, 2);
                Grid.SetColumn(outputActions, 0);

                var newOutputButton = new Button
                {
                    Text = "New",
                    Margin = new Thickness(5),
                    Style = (Style)GetResource("ButtonInverted")
                };
                newOutputButton.SetBinding(Button.CommandProperty, PageBinding("NewOutputVariableCommand"));
                outputActions.Children.Add(newOutputButton);

                var outputPicker = new Picker
                {
                    Margin = new Thickness(5),
                    Style = (Style)GetResource("PickerBlue")
                };
                // OneWay: the picker only reads the available names from the view model.
                outputPicker.SetBinding(Picker.ItemsSourceProperty, PageBinding("AvailableOutputVariables", BindingMode.OneWay));
                outputPicker.ItemDisplayBinding = new Binding(".");
                // Same as the input picker: TwoWay, so the pick reaches SelectedNewOutputVariable.
                outputPicker.SetBinding(Picker.SelectedItemProperty, PageBinding("SelectedNewOutputVariable", BindingMode.TwoWay));
                outputPicker.VerticalOptions = LayoutOptions.Center;
                outputActions.Children.Add(outputPicker);
                outputGrid.Children.Add(outputActions);

                outputFrame.Content = outputGrid;
                rootGrid.Children.Add(outputFrame);

                // The caller gets the root grid, with all three sections already added.
                return rootGrid;
            }

            /// <summary>
            /// Returns a fresh grid on each call, with one fixed 35-unit row and three equal star
            /// columns that CreateHeaderLabel fills by column index.
            /// </summary>
            private Grid CreateHeaderGrid()
            {
                var header = new Grid
                {
                    BackgroundColor = (Color)GetResource("MainAccentLightBackground")
                };
                header.RowDefinitions.Add(new RowDefinition(new GridLength(35)));
                header.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
                header.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
                header.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
                return header;
            }

            /// <summary>
            /// An instance method, unlike CreateCaptionLabel, because its style lookup goes through
            /// GetResource and so through root. The label always goes in header row 0 at the given
            /// column.
            /// </summary>
            private Label CreateHeaderLabel(string text, int column)
            {
                var label = new Label
                {
                    Margin = new Thickness(5),
                    Text = text,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)GetResource("LabelGridHighlight")
                };
                Grid.SetColumn(label, column);
                Grid.SetRow(label, 0);
                return label;
            }

            /// <summary>
            /// Static because it uses no resources; it places the label at the given row in column
            /// 0.
            /// </summary>
            private static Label CreateCaptionLabel(string text, int row)
            {
                var label = new Label
                {
                    Text = text,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5)
                };
                Grid.SetRow(label, row);
                Grid.SetColumn(label, 0);
                return label;
            }

            /// <summary>
            /// Builds a binding whose source is the binding context of the nearest ancestor whose
            /// context is a BarcoderEditRulePageViewModel, so page-level properties resolve from
            /// inside an item template. With the Default mode, the target property's own default
            /// mode applies.
            /// </summary>
            private static Binding PageBinding(string path, BindingMode mode = BindingMode.Default)
            {
                return new Binding(path, mode, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BarcoderEditRulePageViewModel)));
            }

            /// <summary>
            /// Checks root first, so its entries override application-wide ones with the same key.
            /// It then falls back to Application.Current, skipping that step if there is no current
            /// application. A key found in neither throws KeyNotFoundException naming the key, so a
            /// missing style fails the build of the whole template.
            /// </summary>
            private object GetResource(string key)
            {
                if (root.TryGetValue(key, out object value))
                    return value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                throw new System.Collections.Generic.KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
