/*
 * Builds in code the visual tree for one row of the barcoder rule list: a frame around a one-row
 * grid that shows a drag icon, the rule's name and type, an enabled checkbox, and edit and delete
 * buttons. Data bindings read from the row item, and command bindings climb to the enclosing
 * BarcoderDefinitionsPage so its view model gets the row item as the command parameter. Styles,
 * colours and converters come from FindResource, which searches the parentValues elements first
 * and then the application resources. Any missing key throws, so building the row fails.
 */
#pragma warning disable
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderDefinitionsPage : global::Microsoft.Maui.Controls.ContentPage
{
	private sealed partial class RuleRowTemplate
	{
		/// <summary>
		/// Elements searched in array order by FindResource, and only entries that are
		/// VisualElements are checked. When null, lookup goes straight to the application
		/// resources.
		/// </summary>
		internal object[] parentValues;

		/// <summary>
		/// Builds a new frame and grid on each call and returns the frame as the row's root. Every
		/// FindResource call here must succeed or a KeyNotFoundException escapes.
		/// </summary>
		internal object LoadDataTemplate()
		{
			var frame = new Frame
			{
				Style = (Style)FindResource("CTFrame"),
				CornerRadius = 0f
			};

			// MAUI applies the "Selected" state in the "CommonStates" group when the row is
			// selected, which swaps the frame background for the accent colour. "Normal" restores
			// the default.
			var commonStates = new VisualStateGroup { Name = "CommonStates" };
			commonStates.States.Add(new VisualState { Name = "Normal" });
			var selectedState = new VisualState { Name = "Selected" };
			selectedState.Setters.Add(new Setter
			{
				Property = VisualElement.BackgroundColorProperty,
				Value = FindResource("MainAccentLightBackground")
			});
			commonStates.States.Add(selectedState);
			var stateGroups = new VisualStateGroupList();
			stateGroups.Add(commonStates);
			VisualStateManager.SetVisualStateGroups(frame, stateGroups);

			var grid = new Grid();
			// The grid colour follows the item's IsBeingDragged flag through the converter, so the
			// row being dragged looks different from the others.
			grid.SetBinding(VisualElement.BackgroundColorProperty,
				new Binding("IsBeingDragged", converter: (IValueConverter)FindResource("BColorConverter")));
			// Fixed 45-unit row. Column 0 sizes to the icon, and columns 1 to 5 split the
			// remaining width equally, one fifth each.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			// When a drag starts, the row item is passed to the page's ItemDraggedCommand.
			var dragRecognizer = new DragGestureRecognizer { CanDrag = true };
			dragRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, PageBinding("BindingContext.ItemDraggedCommand"));
			dragRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding("."));
			grid.GestureRecognizers.Add(dragRecognizer);

			// The leave, over and drop commands each receive the row item, so the page knows which
			// row is the target.
			var dropRecognizer = new DropGestureRecognizer { AllowDrop = true };
			dropRecognizer.SetBinding(DropGestureRecognizer.DragLeaveCommandProperty, PageBinding("BindingContext.ItemDragLeaveCommand"));
			dropRecognizer.SetBinding(DropGestureRecognizer.DragLeaveCommandParameterProperty, new Binding("."));
			dropRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandProperty, PageBinding("BindingContext.ItemDraggedOverCommand"));
			dropRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding("."));
			dropRecognizer.SetBinding(DropGestureRecognizer.DropCommandProperty, PageBinding("BindingContext.ItemDroppedCommand"));
			dropRecognizer.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding("."));
			grid.GestureRecognizers.Add(dropRecognizer);

			// Disabled, so it only shows the icon and taps raise no command.
			var iconButton = new Button
			{
				Margin = new Thickness(5, 2, 0, 2),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				ContentLayout = (Button.ButtonContentLayout)new Button.ButtonContentTypeConverter().ConvertFromInvariantString("Top"),
				IsEnabled = false,
				Padding = new Thickness(0, 5, 5, 0),
				ImageSource = new FontImageSource { FontFamily = "FluentIcons", Glyph = "\uE085" }
			};
			Grid.SetColumn(iconButton, 0);
			grid.Children.Add(iconButton);

			var nameLabel = new Label { Margin = new Thickness(5), VerticalOptions = LayoutOptions.Center };
			Grid.SetColumn(nameLabel, 1);
			Grid.SetRow(nameLabel, 0);
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name", BindingMode.TwoWay));
			grid.Children.Add(nameLabel);

			var ruleTypeLabel = new Label { Margin = new Thickness(5), VerticalOptions = LayoutOptions.Center };
			Grid.SetColumn(ruleTypeLabel, 2);
			Grid.SetRow(ruleTypeLabel, 0);
			ruleTypeLabel.SetBinding(Label.TextProperty, new Binding("RuleType"));
			grid.Children.Add(ruleTypeLabel);

			var enabledCheckBox = new CheckBox
			{
				Margin = new Thickness(5),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(enabledCheckBox, 3);
			Grid.SetRow(enabledCheckBox, 0);
			// TwoWay writes checkbox toggles back to the item's Enabled property.
			enabledCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("Enabled", BindingMode.TwoWay));
			grid.Children.Add(enabledCheckBox);

			var editButton = new Button
			{
				Margin = new Thickness(5),
				Text = "Edit",
				Style = (Style)FindResource("ButtonInverted"),
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(editButton, 4);
			Grid.SetRow(editButton, 0);
			// Edit and Delete both pass the row item to page-level commands.
			editButton.SetBinding(Button.CommandProperty, PageBinding("BindingContext.EditRuleCommand"));
			editButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			grid.Children.Add(editButton);

			var deleteButton = new Button
			{
				Margin = new Thickness(5),
				Text = "Delete",
				Style = (Style)FindResource("ButtonInverted"),
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(deleteButton, 5);
			Grid.SetRow(deleteButton, 0);
			deleteButton.SetBinding(Button.CommandProperty, PageBinding("BindingContext.DeleteRuleCommand"));
			deleteButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			grid.Children.Add(deleteButton);

			// Added last, so it draws over the earlier children in the cells it shares. It spans
			// columns 0 to 3, which leaves the edit and delete buttons uncovered. It is shown only
			// while IsBeingDraggedOver is true.
			var dropIndicator = new VerticalStackLayout
			{
				BackgroundColor = (Color)FindResource("BackgroundColorGrey"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(dropIndicator, 0);
			Grid.SetColumn(dropIndicator, 0);
			Grid.SetColumnSpan(dropIndicator, 4);
			dropIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBeingDraggedOver"));
			grid.Children.Add(dropIndicator);

			frame.Content = grid;
			return frame;
		}

		/// <summary>
		/// FindAncestor walks up from the bound element to the nearest BarcoderDefinitionsPage. A
		/// "BindingContext.X" path therefore reaches the page's view model instead of the row item.
		/// </summary>
		private static Binding PageBinding(string path)
		{
			return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(BarcoderDefinitionsPage)));
		}

		/// <summary>
		/// The first match wins: parentValues in order, then Application.Current. A null
		/// Application.Current skips the second lookup and goes straight to the throw.
		/// </summary>
		private object FindResource(string key)
		{
			if (parentValues != null)
			{
				foreach (var parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
						return value;
				}
			}

			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
				return appValue;

			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
