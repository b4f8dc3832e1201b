/*
 * Builds, in code, the visual tree for one output-variable row: a frame holding a one-row,
 * three-column grid. The grid shows the row's Variable text and then Copy and Delete buttons. Both
 * buttons bind their commands to the nearest ancestor BarcoderEditRulePageViewModel and pass the
 * row item itself.
 */
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.ViewModels.Barcoder;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Resources.DataTemplates;

public partial class BarcoderRulesTemplates : ResourceDictionary {

	private sealed partial class RulesTemplateHost {

		internal sealed partial class OutputVariableRowTemplate {

			/// <summary>
			/// Each call builds new controls, so every row gets its own instances.
			/// </summary>
			internal object LoadDataTemplate() {
				var frame = new Frame();
				frame.Style = GetStyle("CTFrame");
				frame.CornerRadius = 0f;

				var grid = new Grid();
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var label = new Label();
				label.Margin = new Thickness(5);
				Grid.SetColumn(label, 0);
				// The three columns have equal star widths, so spanning columns 0 and 1 gives the
				// label two thirds of the row width.
				Grid.SetColumnSpan(label, 2);
				label.SetBinding(Label.TextProperty, new Binding("Variable"));
				label.VerticalOptions = LayoutOptions.Center;
				grid.Children.Add(label);

				var horizontalStackLayout = new HorizontalStackLayout();
				Grid.SetRow(horizontalStackLayout, 0);
				Grid.SetColumn(horizontalStackLayout, 2);

				var button = new Button();
				button.Margin = new Thickness(5);
				button.Text = "Copy";
				button.Style = GetStyle("ButtonInverted");
				// The command is found on the ancestor page view model, because the button's own
				// binding context is the row item.
				button.SetBinding(Button.CommandProperty, new Binding("CopyVariableCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BarcoderEditRulePageViewModel))));
				// "." binds the row item itself, so the command knows which variable to act on.
				button.SetBinding(Button.CommandParameterProperty, new Binding("."));
				horizontalStackLayout.Children.Add(button);

				var button2 = new Button();
				button2.Margin = new Thickness(5);
				button2.Text = "Delete";
				button2.Style = GetStyle("ButtonInverted");
				button2.SetBinding(Button.CommandProperty, new Binding("DeleteOutputVariableCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BarcoderEditRulePageViewModel))));
				button2.SetBinding(Button.CommandParameterProperty, new Binding("."));
				horizontalStackLayout.Children.Add(button2);

				grid.Children.Add(horizontalStackLayout);
				frame.Content = grid;
				return frame;
			}

			private static Style GetStyle(string key) {
				// A missing key throws from the indexer, and a value that is not a Style fails the
				// cast.
				return (Style)Application.Current.Resources[key];
			}
		}
	}
}
