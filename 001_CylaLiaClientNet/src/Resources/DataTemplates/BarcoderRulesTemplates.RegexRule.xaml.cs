/*
 * Builds, in code, the view shown for one regex rule: a grid of three equal columns holding an
 * input-variable picker, the rule's own settings with its pattern editor, and an output-variable
 * list. Bindings with no source read the rule item's binding context, such as RuleType, Name,
 * Enabled and Pattern. Bindings that go through EditRulePageSource climb to the nearest ancestor
 * whose binding context is a BarcoderEditRulePageViewModel, so variable lists and commands come
 * from the page. Styles and colors come from FindStaticResource, which tries `root` before the
 * application resources. The output list gets its rows from a nested RegexOutputRowTemplate that
 * shares the same `root`.
 */
namespace CylaLia.Client.Net.Resources.DataTemplates {
    using System.Collections.Generic;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using CylaLia.Client.Net.ViewModels.Barcoder;
    using CylaLia.Client.Net.Views.Controls;
    
    
    public partial class BarcoderRulesTemplates : global::Microsoft.Maui.Controls.ResourceDictionary {
        
        private sealed partial class RegexRuleTemplate {
            
            /// <summary>
            /// Builds a new tree on every call, so each displayed rule gets its own controls. The
            /// object return type matches the Func&lt;object&gt; that DataTemplate.LoadTemplate
            /// expects, which is how the nested row template is wired further down.
            /// </summary>
            internal object LoadDataTemplate() {
                Microsoft.Maui.Controls.Grid __rootGrid = new Microsoft.Maui.Controls.Grid();
                // One star row and three star columns split the width into thirds: the input frame
                // goes in column 0, the settings grid in column 1 and the output frame in column
                // 2.
                __rootGrid.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Star });
                __rootGrid.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = GridLength.Star });
                __rootGrid.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = GridLength.Star });
                __rootGrid.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = GridLength.Star });

                // Input variables
                Microsoft.Maui.Controls.Frame __frame1 = new Microsoft.Maui.Controls.Frame();
                // If "CTFrame" is in neither `root` nor the application resources,
                // FindStaticResource throws KeyNotFoundException and the whole template fails to
                // load. The same holds for every style and color key below.
                __frame1.Style = (Microsoft.Maui.Controls.Style)FindStaticResource("CTFrame");
                __frame1.CornerRadius = 0F;
                Microsoft.Maui.Controls.Grid.SetColumn(__frame1, 0);
                Microsoft.Maui.Controls.Grid.SetRow(__frame1, 0);
                __frame1.Margin = new Microsoft.Maui.Thickness(10.0, 10.0, 10.0, 10.0);

                Microsoft.Maui.Controls.Grid __grid1 = new Microsoft.Maui.Controls.Grid();
                // Row 0 holds the caption and row 1 the picker. The star row 2 takes the leftover
                // height, which keeps both of them at the top of the frame.
                __grid1.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Auto });
                __grid1.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Auto });
                __grid1.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Star });
                __grid1.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Auto });
                __grid1.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = GridLength.Star });

                Microsoft.Maui.Controls.Label __label1 = new Microsoft.Maui.Controls.Label();
                __label1.Text = "Input variables";
                Microsoft.Maui.Controls.Grid.SetRow(__label1, 0);
                __label1.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __grid1.Children.Add(__label1);

                Microsoft.Maui.Controls.Picker __picker1 = new Microsoft.Maui.Controls.Picker();
                __picker1.Margin = new Microsoft.Maui.Thickness(5.0);
                Microsoft.Maui.Controls.Grid.SetRow(__picker1, 1);
                __picker1.Style = (Microsoft.Maui.Controls.Style)FindStaticResource("PickerBlue");
                // ItemsSource and SelectedItem are bound to the page view model, not to the rule
                // item. Picker.SelectedItem binds two-way by default, so a choice writes back to
                // SingleInputVariable even though no mode is given.
                __picker1.SetBinding(Microsoft.Maui.Controls.Picker.ItemsSourceProperty, new Microsoft.Maui.Controls.Binding("AvailableInputVariables", source: EditRulePageSource()));
                __picker1.SetBinding(Microsoft.Maui.Controls.Picker.SelectedItemProperty, new Microsoft.Maui.Controls.Binding("SingleInputVariable", source: EditRulePageSource()));
                __grid1.Children.Add(__picker1);
                __frame1.Content = __grid1;
                __rootGrid.Children.Add(__frame1);

                // Rule settings
                Microsoft.Maui.Controls.Grid __grid3 = new Microsoft.Maui.Controls.Grid();
                Microsoft.Maui.Controls.Grid.SetColumn(__grid3, 1);
                Microsoft.Maui.Controls.Grid.SetRow(__grid3, 0);
                // Five auto rows hold rule type, name, enabled, stop-on-failure and the pattern
                // caption. The star row 5 lets the pattern editor fill the remaining height. The
                // two star columns give the labels and the values half the width each.
                __grid3.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Auto });
                __grid3.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Auto });
                __grid3.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Auto });
                __grid3.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Auto });
                __grid3.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Auto });
                __grid3.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Star });
                __grid3.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = GridLength.Star });
                __grid3.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = GridLength.Star });

                Microsoft.Maui.Controls.Label __label2 = new Microsoft.Maui.Controls.Label();
                Microsoft.Maui.Controls.Grid.SetRow(__label2, 0);
                Microsoft.Maui.Controls.Grid.SetColumn(__label2, 0);
                __label2.Text = "Rule type:";
                __label2.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __label2.Margin = new Microsoft.Maui.Thickness(5.0);
                __grid3.Children.Add(__label2);

                Microsoft.Maui.Controls.Label __label3 = new Microsoft.Maui.Controls.Label();
                Microsoft.Maui.Controls.Grid.SetRow(__label3, 0);
                Microsoft.Maui.Controls.Grid.SetColumn(__label3, 1);
                // With no source, this binding reads RuleType from the binding context of the rule
                // item.
                __label3.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("RuleType"));
                __label3.FontFamily = "NunitoSansBold";
                __label3.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __label3.Margin = new Microsoft.Maui.Thickness(5.0);
                __grid3.Children.Add(__label3);

                Microsoft.Maui.Controls.Label __label4 = new Microsoft.Maui.Controls.Label();
                Microsoft.Maui.Controls.Grid.SetRow(__label4, 1);
                Microsoft.Maui.Controls.Grid.SetColumn(__label4, 0);
                __label4.Text = "Name";
                __label4.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __label4.Margin = new Microsoft.Maui.Thickness(5.0);
                __grid3.Children.Add(__label4);

                CylaLia.Client.Net.Views.Controls.CT_Entry __cte1 = new CylaLia.Client.Net.Views.Controls.CT_Entry();
                Microsoft.Maui.Controls.Grid.SetRow(__cte1, 1);
                Microsoft.Maui.Controls.Grid.SetColumn(__cte1, 1);
                // TwoWay, so typing in the entry updates Name on the rule item.
                __cte1.SetBinding(CylaLia.Client.Net.Views.Controls.CT_Entry.TextProperty, new Microsoft.Maui.Controls.Binding("Name", Microsoft.Maui.Controls.BindingMode.TwoWay));
                __cte1.Margin = new Microsoft.Maui.Thickness(5.0);
                // `root` is dereferenced with no null check, so a null `root` throws
                // NullReferenceException here, while FindStaticResource tolerates it. Each call
                // subscribes the handler once for the entry that call creates.
                __cte1.Loaded += root.CT_Entry_Loaded;
                __grid3.Children.Add(__cte1);

                Microsoft.Maui.Controls.Label __label5 = new Microsoft.Maui.Controls.Label();
                Microsoft.Maui.Controls.Grid.SetRow(__label5, 2);
                Microsoft.Maui.Controls.Grid.SetColumn(__label5, 0);
                __label5.Text = "Enabled";
                __label5.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __label5.Margin = new Microsoft.Maui.Thickness(5.0);
                __grid3.Children.Add(__label5);

                Microsoft.Maui.Controls.Switch __switchEnabled = new Microsoft.Maui.Controls.Switch();
                Microsoft.Maui.Controls.Grid.SetRow(__switchEnabled, 2);
                Microsoft.Maui.Controls.Grid.SetColumn(__switchEnabled, 1);
                // TwoWay, so toggling writes Enabled back to the rule item. The stop switch below
                // does the same with StopProcessingNextOnFailure.
                __switchEnabled.SetBinding(Microsoft.Maui.Controls.Switch.IsToggledProperty, new Microsoft.Maui.Controls.Binding("Enabled", Microsoft.Maui.Controls.BindingMode.TwoWay));
                __switchEnabled.ThumbColor = (Microsoft.Maui.Graphics.Color)FindStaticResource("MainAccent");
                __switchEnabled.Margin = new Microsoft.Maui.Thickness(5.0);
                __switchEnabled.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Start;
                __grid3.Children.Add(__switchEnabled);

                Microsoft.Maui.Controls.Label __label6 = new Microsoft.Maui.Controls.Label();
                Microsoft.Maui.Controls.Grid.SetRow(__label6, 3);
                Microsoft.Maui.Controls.Grid.SetColumn(__label6, 0);
                __label6.Text = "Stop processing more rules on failure";
                __label6.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __label6.Margin = new Microsoft.Maui.Thickness(5.0);
                __grid3.Children.Add(__label6);

                Microsoft.Maui.Controls.Switch __switchStop = new Microsoft.Maui.Controls.Switch();
                Microsoft.Maui.Controls.Grid.SetRow(__switchStop, 3);
                Microsoft.Maui.Controls.Grid.SetColumn(__switchStop, 1);
                __switchStop.SetBinding(Microsoft.Maui.Controls.Switch.IsToggledProperty, new Microsoft.Maui.Controls.Binding("StopProcessingNextOnFailure", Microsoft.Maui.Controls.BindingMode.TwoWay));
                __switchStop.ThumbColor = (Microsoft.Maui.Graphics.Color)FindStaticResource("MainAccent");
                __switchStop.Margin = new Microsoft.Maui.Thickness(5.0);
                __switchStop.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Start;
                __grid3.Children.Add(__switchStop);

                Microsoft.Maui.Controls.Label __label7 = new Microsoft.Maui.Controls.Label();
                Microsoft.Maui.Controls.Grid.SetRow(__label7, 4);
                Microsoft.Maui.Controls.Grid.SetColumn(__label7, 0);
                // Spanning both columns gives the two-line caption, split by "\n", the full width
                // above the editor.
                Microsoft.Maui.Controls.Grid.SetColumnSpan(__label7, 2);
                __label7.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __label7.Margin = new Microsoft.Maui.Thickness(5.0);
                __label7.Text = "Pattern\nPattern should return Named Capture Group matching Output variable names.";
                __grid3.Children.Add(__label7);

                CylaLia.Client.Net.Views.Controls.CT_Editor __cte2 = new CylaLia.Client.Net.Views.Controls.CT_Editor();
                Microsoft.Maui.Controls.Grid.SetRow(__cte2, 5);
                Microsoft.Maui.Controls.Grid.SetColumn(__cte2, 0);
                Microsoft.Maui.Controls.Grid.SetColumnSpan(__cte2, 2);
                // No mode is given, so whether editor changes reach Pattern depends on the default
                // binding mode of CT_Editor.TextProperty. Name, by contrast, is set to TwoWay
                // explicitly.
                __cte2.SetBinding(CylaLia.Client.Net.Views.Controls.CT_Editor.TextProperty, new Microsoft.Maui.Controls.Binding("Pattern"));
                __cte2.Margin = new Microsoft.Maui.Thickness(5.0);
                __grid3.Children.Add(__cte2);
                __rootGrid.Children.Add(__grid3);

                // Output variables
                Microsoft.Maui.Controls.Frame __frame2 = new Microsoft.Maui.Controls.Frame();
                __frame2.Style = (Microsoft.Maui.Controls.Style)FindStaticResource("CTFrame");
                __frame2.CornerRadius = 0F;
                Microsoft.Maui.Controls.Grid.SetColumn(__frame2, 2);
                Microsoft.Maui.Controls.Grid.SetRow(__frame2, 0);
                // The left margin is 0, unlike frame1's 10 on every side, so this frame meets the
                // settings column with no outer gap.
                __frame2.Margin = new Microsoft.Maui.Thickness(0.0, 10.0, 10.0, 10.0);

                Microsoft.Maui.Controls.Grid __grid2 = new Microsoft.Maui.Controls.Grid();
                // Row 0 holds the title, the star row 1 holds the list, and the auto row 2 holds
                // the New button with its picker.
                __grid2.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Auto });
                __grid2.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Star });
                __grid2.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = GridLength.Auto });
                __grid2.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = GridLength.Star });

                Microsoft.Maui.Controls.Label __rowOutputVar = new Microsoft.Maui.Controls.Label();
                __rowOutputVar.Text = "Output variables";
                Microsoft.Maui.Controls.Grid.SetRow(__rowOutputVar, 0);
                __rowOutputVar.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __grid2.Children.Add(__rowOutputVar);

                Microsoft.Maui.Controls.CollectionView __cv1 = new Microsoft.Maui.Controls.CollectionView();
                Microsoft.Maui.Controls.Grid.SetRow(__cv1, 1);
                // The list items come from the page view model's MultipleOutputVariables, not from
                // the rule item.
                __cv1.SetBinding(Microsoft.Maui.Controls.ItemsView.ItemsSourceProperty, new Microsoft.Maui.Controls.Binding("MultipleOutputVariables", source: EditRulePageSource()));

                Microsoft.Maui.Controls.Grid __headerGrid = new Microsoft.Maui.Controls.Grid();
                __headerGrid.BackgroundColor = (Microsoft.Maui.Graphics.Color)FindStaticResource("MainAccentLightBackground");
                // The header has a fixed height of 35 units. Its two star columns match the
                // Variable/Action headings over the item rows.
                __headerGrid.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition { Height = new Microsoft.Maui.GridLength(35.0) });
                __headerGrid.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = GridLength.Star });
                __headerGrid.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = GridLength.Star });

                Microsoft.Maui.Controls.Label __label8 = new Microsoft.Maui.Controls.Label();
                __label8.Margin = new Microsoft.Maui.Thickness(5.0);
                Microsoft.Maui.Controls.Grid.SetColumn(__label8, 0);
                Microsoft.Maui.Controls.Grid.SetRow(__label8, 0);
                __label8.Text = "Variable";
                __label8.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __label8.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __label8.Style = (Microsoft.Maui.Controls.Style)FindStaticResource("LabelGridHighlight");
                __headerGrid.Children.Add(__label8);

                Microsoft.Maui.Controls.Label __label9 = new Microsoft.Maui.Controls.Label();
                __label9.Margin = new Microsoft.Maui.Thickness(5.0);
                Microsoft.Maui.Controls.Grid.SetColumn(__label9, 1);
                Microsoft.Maui.Controls.Grid.SetRow(__label9, 0);
                __label9.Text = "Action";
                __label9.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __label9.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __label9.Style = (Microsoft.Maui.Controls.Style)FindStaticResource("LabelGridHighlight");
                __headerGrid.Children.Add(__label9);
                __cv1.Header = __headerGrid;

                // The row template gets the same `root` so that its rows resolve resources the
                // same way. CollectionView calls LoadDataTemplate once for each item it realizes,
                // after this setup.
                RegexOutputRowTemplate __itemTemplate = new RegexOutputRowTemplate();
                __itemTemplate.root = root;
                Microsoft.Maui.Controls.DataTemplate __dt1 = new Microsoft.Maui.Controls.DataTemplate();
                __dt1.LoadTemplate = new System.Func<object>(__itemTemplate.LoadDataTemplate);
                __cv1.ItemTemplate = __dt1;
                __grid2.Children.Add(__cv1);

                Microsoft.Maui.Controls.HorizontalStackLayout __horizStack1 = new Microsoft.Maui.Controls.HorizontalStackLayout();
                Microsoft.Maui.Controls.Grid.SetRow(__horizStack1, 2);
                Microsoft.Maui.Controls.Grid.SetColumn(__horizStack1, 0);
                __horizStack1.Margin = new Microsoft.Maui.Thickness(5.0);

                Microsoft.Maui.Controls.Button __btn1 = new Microsoft.Maui.Controls.Button();
                __btn1.Text = "New";
                __btn1.Margin = new Microsoft.Maui.Thickness(5.0);
                __btn1.Style = (Microsoft.Maui.Controls.Style)FindStaticResource("ButtonInverted");
                // No CommandParameter is set, so NewOutputVariableCommand receives null. The
                // chosen variable is expected to come from SelectedNewOutputVariable, which the
                // picker beside the button sets.
                __btn1.SetBinding(Microsoft.Maui.Controls.Button.CommandProperty, new Microsoft.Maui.Controls.Binding("NewOutputVariableCommand", source: EditRulePageSource()));
                __horizStack1.Children.Add(__btn1);

                Microsoft.Maui.Controls.Picker __picker2 = new Microsoft.Maui.Controls.Picker();
                __picker2.Margin = new Microsoft.Maui.Thickness(5.0);
                __picker2.Style = (Microsoft.Maui.Controls.Style)FindStaticResource("PickerBlue");
                __picker2.SetBinding(Microsoft.Maui.Controls.Picker.ItemsSourceProperty, new Microsoft.Maui.Controls.Binding("AvailableOutputVariables", Microsoft.Maui.Controls.BindingMode.TwoWay, source: EditRulePageSource()));
                // The "." path shows each item itself, so the picker displays each entry's string
                // conversion.
                __picker2.ItemDisplayBinding = new Microsoft.Maui.Controls.Binding(".");
                // TwoWay, so picking an entry writes SelectedNewOutputVariable on the page view
                // model, ready for the New command.
                __picker2.SetBinding(Microsoft.Maui.Controls.Picker.SelectedItemProperty, new Microsoft.Maui.Controls.Binding("SelectedNewOutputVariable", Microsoft.Maui.Controls.BindingMode.TwoWay, source: EditRulePageSource()));
                __picker2.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                __horizStack1.Children.Add(__picker2);
                __grid2.Children.Add(__horizStack1);

                __frame2.Content = __grid2;
                __rootGrid.Children.Add(__frame2);
                // The caller supplies the binding context. The source-less bindings above stay
                // empty until one is set.
                return __rootGrid;
            }

            /// <summary>
            /// Returns a new source object on every call, so each binding gets its own.
            /// FindAncestorBindingContext walks up the parent chain to the first element whose
            /// BindingContext is a BarcoderEditRulePageViewModel. Until the tree is attached under
            /// such an element, these bindings have nothing to read.
            /// </summary>
            private static Microsoft.Maui.Controls.RelativeBindingSource EditRulePageSource() {
                return new Microsoft.Maui.Controls.RelativeBindingSource(
                    Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext,
                    typeof(CylaLia.Client.Net.ViewModels.Barcoder.BarcoderEditRulePageViewModel));
            }

            /// <summary>
            /// Looks in the enclosing dictionary `root` first and then in
            /// Application.Current.Resources, so a key defined in both resolves to root's value. A
            /// null `root` or a null Application.Current just skips that step. Callers cast the
            /// result, so a value of the wrong type throws InvalidCastException at the call site,
            /// not here.
            /// </summary>
            private object FindStaticResource(string key) {
                if (root != null && root.TryGetValue(key, out object value))
                    return value;
                if (Microsoft.Maui.Controls.Application.Current != null && Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                // For example, FindStaticResource("PickerBlue") with the key present in neither
                // place ends here with "StaticResource not found for key PickerBlue".
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
