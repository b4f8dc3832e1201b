/*
 * Builds the unit-of-measure converter tab entirely in code: LoadUomCalculatorTemplate creates a
 * three-row root grid holding a calculator grid and a button bar. It pulls colours and styles
 * through FindStaticResource, which checks the page's own resources before the application's. Text
 * and command bindings use plain paths, so they resolve against whatever binding context the
 * returned grid inherits. The two drop-downs bind through calc's BindingContext instead. A name
 * scope on the root registers the quantity frame and entry so they can be found by name after
 * construction.
 */
using CylaLia.Client.Net.Views.Controls;
using Microsoft.Maui.Controls.Internals;

namespace CylaLia.Client.Net.Views;

public partial class CalculatorPage : ContentPage
{
	private object FindStaticResource(string key)
	{
		// Page-level resources take priority; the null check lets a page without its own
		// dictionary fall through to the application lookup instead of throwing.
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		// The indexer, unlike TryGetValue, throws when the key is in neither dictionary. The
		// callers' casts also throw if the resource has a different type.
		return Application.Current.Resources[key];
	}

	private object LoadUomCalculatorTemplate()
	{
		var root = new Grid();
		// Attaching a fresh scope to the root makes the names registered below resolvable through
		// this grid rather than through the page.
		INameScope nameScope = new NameScope();
		NameScope.SetNameScope(root, nameScope);

		root.BackgroundColor = (Color)FindStaticResource("BackgroundColorGrey");
		// Rows 0 and 2 share what remains after the fixed 25-unit row in a 77:22 ratio. For
		// example, 800 units of height leaves 775, split into about 603 and 172. Row 1 gets no
		// child, so it is only a gap.
		root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(77, GridUnitType.Star) });
		root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
		root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(22, GridUnitType.Star) });

		var calculatorGrid = new Grid { Margin = new Thickness(5) };
		Grid.SetRow(calculatorGrid, 0);
		// The seven rows alternate star rows with two fixed 55-unit rows (3 and 5) that hold the
		// drop-downs. The four star rows split the remaining height equally.
		calculatorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		calculatorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		calculatorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		calculatorGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55) });
		calculatorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		calculatorGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55) });
		calculatorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

		var resultLabel = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.End,
			Margin = new Thickness(10),
			FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
		};
		Grid.SetRow(resultLabel, 0);
		// Display-only result text, resolved against the inherited binding context.
		resultLabel.SetBinding(Label.TextProperty, "UomConversionResult");
		calculatorGrid.Children.Add(resultLabel);

		var controlFrame = new Frame
		{
			StyleId = "ControlFrame",
			Style = (Style)FindStaticResource("CTFrame"),
			Margin = new Thickness(5),
			Padding = new Thickness(0),
			MaximumHeightRequest = 55,
			MinimumHeightRequest = 55
		};
		// Registered under the same string as its StyleId so name lookups and style identifiers
		// match.
		nameScope.RegisterName("ControlFrame", controlFrame);
		Grid.SetRow(controlFrame, 1);

		var entryGrid = new Grid
		{
			Style = (Style)FindStaticResource("NumUpDownGrid"),
			Margin = new Thickness(1)
		};
		entryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		entryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

		var contentEntry = new Entry
		{
			StyleId = "ContentEntry",
			Keyboard = Keyboard.Numeric,
			FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry)),
			Style = (Style)FindStaticResource("CTEntry"),
			Margin = new Thickness(5, 0, 5, 0),
			VerticalOptions = LayoutOptions.Center,
			HorizontalTextAlignment = TextAlignment.End
		};
		nameScope.RegisterName("ContentEntry", contentEntry);
		Grid.SetColumn(contentEntry, 0);
		Grid.SetRow(contentEntry, 0);
		// Entry.Text binds two-way by default, so typed quantities flow back to UoMQty.
		contentEntry.SetBinding(Entry.TextProperty, "UoMQty");
		entryGrid.Children.Add(contentEntry);

		controlFrame.Content = entryGrid;
		calculatorGrid.Children.Add(controlFrame);

		var fromLabel = new Label
		{
			Text = "From",
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Start,
			Margin = new Thickness(5),
			FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
		};
		Grid.SetRow(fromLabel, 2);
		calculatorGrid.Children.Add(fromLabel);

		var fromDropDown = new DropDownButton { Margin = new Thickness(5) };
		Grid.SetRow(fromDropDown, 3);
		fromDropDown.SetValue(DropDownButton.PlaceholderProperty, "Select UoM");
		// An explicit source means the item list comes from calc's BindingContext even if this
		// control's inherited context differs.
		fromDropDown.SetBinding(DropDownButton.ItemSourceProperty, new Binding("BindingContext.UomsFrom", source: calc));
		// Names the property read from each item for the shown text.
		fromDropDown.DisplayMember = "UoMCode";
		fromDropDown.SetBinding(DropDownButton.CurrentItemProperty, new Binding("BindingContext.UomFromSelected", source: calc));
		calculatorGrid.Children.Add(fromDropDown);

		var toLabel = new Label
		{
			Text = "To",
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Start,
			Margin = new Thickness(5),
			FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
		};
		Grid.SetRow(toLabel, 4);
		calculatorGrid.Children.Add(toLabel);

		var toDropDown = new DropDownButton { Margin = new Thickness(5) };
		Grid.SetRow(toDropDown, 5);
		toDropDown.SetValue(DropDownButton.PlaceholderProperty, "Select UoM");
		toDropDown.SetBinding(DropDownButton.ItemSourceProperty, new Binding("BindingContext.UomsTo", source: calc));
		toDropDown.DisplayMember = "UoMCode";
		toDropDown.SetBinding(DropDownButton.CurrentItemProperty, new Binding("BindingContext.UomToSelected", source: calc));
		calculatorGrid.Children.Add(toDropDown);

		var calculateButton = new Button
		{
			Text = "Calculate",
			Margin = new Thickness(5),
			Style = (Style)FindStaticResource("CalculatorButton")
		};
		Grid.SetRow(calculateButton, 6);
		// Calculate only runs the bound command; no conversion happens in this view.
		calculateButton.SetBinding(Button.CommandProperty, "CalculateUoMCommand");
		calculatorGrid.Children.Add(calculateButton);

		root.Children.Add(calculatorGrid);

		var buttonGrid = new Grid
		{
			Margin = new Thickness(5),
			ColumnSpacing = 5,
			RowSpacing = 5
		};
		// Placed in root row 2, leaving the 25-unit row 1 empty between the calculator and the
		// buttons.
		Grid.SetRow(buttonGrid, 2);
		buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

		var copyButton = new Button
		{
			Text = "Copy",
			Style = (Style)FindStaticResource("CalculatorButton")
		};
		Grid.SetRow(copyButton, 0);
		Grid.SetColumn(copyButton, 0);
		copyButton.SetBinding(Button.CommandProperty, "CopyCommand");
		buttonGrid.Children.Add(copyButton);

		var addButton = new Button
		{
			Text = "Add",
			Style = (Style)FindStaticResource("CalculatorButton")
		};
		Grid.SetRow(addButton, 0);
		Grid.SetColumn(addButton, 1);
		addButton.SetBinding(Button.CommandProperty, "AddCommand");
		buttonGrid.Children.Add(addButton);

		var closeButton = new Button { Text = "Close" };
		Grid.SetRow(closeButton, 0);
		Grid.SetColumn(closeButton, 2);
		closeButton.SetBinding(Button.CommandProperty, "BackCommand");
		// Assigning the style after the binding has the same effect as setting it in the
		// initializer, as the Copy and Add buttons do.
		closeButton.Style = (Style)FindStaticResource("CalculatorButton");
		buttonGrid.Children.Add(closeButton);

		root.Children.Add(buttonGrid);
		// Returned as object, so callers receive the root grid with the name scope attached.
		return root;
	}
}
