/*
 * Builds, in code, the view for one barcode replace rule: a grid with three equal columns holding
 * an input-variable frame, a middle grid of rule fields, and an output-variable frame. The two
 * pickers bind to lists and selections on the nearest ancestor whose binding context is a
 * BarcoderEditRulePageViewModel. The middle fields bind to the item's own binding context, using
 * BarcodeReplaceRule property names as paths. Styles and colors come from FindResource, which
 * looks in root first and then in the application resources.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Controls;

namespace CylaLia.Client.Net.Resources.DataTemplates;

public partial class BarcoderRulesTemplates : ResourceDictionary
{
	private sealed partial class ReplaceRuleTemplate
	{
		internal object LoadDataTemplate()
		{
			var layout = new Grid();
			// Each call gives its new layout a fresh name scope of its own.
			NameScope.SetNameScope(layout, new NameScope());
			layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			// Three star columns share the width equally: column 0 is the input frame, column 1
			// the rule grid and column 2 the output frame.
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			layout.Children.Add(CreateVariableFrame("Input variables", 0, "AvailableInputVariables", "SingleInputVariable"));
			layout.Children.Add(CreateRuleGrid());
			layout.Children.Add(CreateVariableFrame("Output variables", 2, "AvailableOutputVariables", "SingleOutputVariable"));

			return layout;
		}

		/// <summary>
		/// itemsPath and selectedPath are property paths on the page view model, so one method
		/// serves both the input side and the output side.
		/// </summary>
		private Frame CreateVariableFrame(string title, int column, string itemsPath, string selectedPath)
		{
			var frame = new Frame();
			// FindResource returns null for an unknown key, which leaves Style null.
			frame.Style = (Style?)FindResource("CTFrame");
			frame.CornerRadius = 0f;
			Grid.SetColumn(frame, column);
			Grid.SetRow(frame, 0);
			frame.Margin = new Thickness(10, 10, 10, 10);

			var content = new Grid();
			// The header goes in row 0 and the picker in row 1.
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var header = new Label { Text = title, HorizontalOptions = LayoutOptions.Center };
			Grid.SetRow(header, 0);
			content.Children.Add(header);

			var picker = new Picker { Margin = new Thickness(5) };
			Grid.SetRow(picker, 1);
			picker.Style = (Style?)FindResource("PickerBlue");
			// FindAncestorBindingContext walks up the element tree to the first ancestor whose
			// BindingContext is of the given type. This lets the picker reach the page view model
			// instead of the rule item the template is bound to.
			picker.SetBinding(Picker.ItemsSourceProperty, new Binding(itemsPath, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BarcoderEditRulePageViewModel))));
			picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedPath, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BarcoderEditRulePageViewModel))));
			content.Children.Add(picker);

			frame.Content = content;
			return frame;
		}

		private Grid CreateRuleGrid()
		{
			var grid = new Grid();
			Grid.SetColumn(grid, 1);
			Grid.SetRow(grid, 0);
			// Five auto-height rows, one per caption and field pair: captions sit in column 0 and
			// editors in column 1.
			for (int row = 0; row < 5; row++)
			{
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			grid.Children.Add(CreateCaption("Rule type:", 0));

			var ruleType = new Label
			{
				FontFamily = "NunitoSansBold",
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(5)
			};
			Grid.SetRow(ruleType, 0);
			Grid.SetColumn(ruleType, 1);
			// No mode is given here, so the binding uses the property's default mode.
			ruleType.SetBinding(Label.TextProperty, new Binding(nameof(BarcodeReplaceRule.RuleType)));
			grid.Children.Add(ruleType);

			grid.Children.Add(CreateCaption("Name", 1));

			var name = new CT_Entry();
			Grid.SetRow(name, 1);
			Grid.SetColumn(name, 1);
			// Two-way, so edits in the entry are written back to Name.
			name.SetBinding(CT_Entry.TextProperty, new Binding(nameof(BarcodeReplaceRule.Name), BindingMode.TwoWay));
			name.Margin = new Thickness(5);
			// Every template instance subscribes its own Name entry to root's handler.
			name.Loaded += root.CT_Entry_Loaded;
			grid.Children.Add(name);

			grid.Children.Add(CreateCaption("Enabled", 2));

			var enabled = new Switch();
			Grid.SetRow(enabled, 2);
			Grid.SetColumn(enabled, 1);
			enabled.SetBinding(Switch.IsToggledProperty, new Binding(nameof(BarcodeReplaceRule.Enabled), BindingMode.TwoWay));
			// Set to null if MainAccent is found in neither dictionary.
			enabled.ThumbColor = (Color?)FindResource("MainAccent");
			enabled.Margin = new Thickness(5);
			enabled.HorizontalOptions = LayoutOptions.Start;
			grid.Children.Add(enabled);

			grid.Children.Add(CreateCaption("Old value", 3));

			var oldValue = new CT_Entry();
			Grid.SetRow(oldValue, 3);
			Grid.SetColumn(oldValue, 1);
			// Unlike Name and Enabled, OldValue and NewValue give no mode and use the property's
			// default.
			oldValue.SetBinding(CT_Entry.TextProperty, new Binding(nameof(BarcodeReplaceRule.OldValue)));
			oldValue.Margin = new Thickness(5);
			grid.Children.Add(oldValue);

			grid.Children.Add(CreateCaption("New value", 4));

			var newValue = new CT_Entry();
			Grid.SetRow(newValue, 4);
			Grid.SetColumn(newValue, 1);
			newValue.SetBinding(CT_Entry.TextProperty, new Binding(nameof(BarcodeReplaceRule.NewValue)));
			newValue.Margin = new Thickness(5);
			grid.Children.Add(newValue);

			return grid;
		}

		/// <summary>
		/// Static, because it needs no resources and only places a label at the given row in column
		/// 0.
		/// </summary>
		private static Label CreateCaption(string text, int row)
		{
			var caption = new Label
			{
				Text = text,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(5)
			};
			Grid.SetRow(caption, row);
			Grid.SetColumn(caption, 0);
			return caption;
		}

		private object? FindResource(string key)
		{
			// root is searched first, so a key defined there hides one with the same name in the
			// application resources.
			if (root.TryGetValue(key, out var value))
			{
				return value;
			}
			// Application.Current may be null, so the fallback is skipped and the method returns
			// null.
			var resources = Application.Current?.Resources;
			if (resources != null && resources.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}
	}
}
