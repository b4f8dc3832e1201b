/*
 * Builds the calculator tab's layout in code and returns it as one root grid. The grid has five
 * rows: an operation label, a display row with a bound entry and a clear button, a 4x4 keypad, an
 * empty fixed-height gap, and a row of three action buttons. Each button is made by
 * CreateCalculatorButton and gets its action from a command binding, resolved against the
 * BindingContext the returned grid inherits. All keypad buttons share one command and pass
 * themselves as its parameter.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Views;

public partial class CalculatorPage : ContentPage
{
	private Grid CreateCalculatorTemplate()
	{
		var grid = new Grid();
		// Each call gets its own name scope on the root grid, so the two registered names only
		// have to be unique within this one template.
		var nameScope = new NameScope();
		NameScope.SetNameScope(grid, nameScope);

		var controlFrame = new Frame();
		var contentEntry = new Entry();
		((INameScope)nameScope).RegisterName("ControlFrame", controlFrame);
		// StyleId is filled only when nothing set it already, and it then matches the registered
		// name.
		if (controlFrame.StyleId is null) controlFrame.StyleId = "ControlFrame";
		((INameScope)nameScope).RegisterName("ContentEntry", contentEntry);
		if (contentEntry.StyleId is null) contentEntry.StyleId = "ContentEntry";

		grid.BackgroundColor = (Color)FindResource("BackgroundColorGrey");
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		// Rows 0 and 1 size to their content. After those and the fixed 25-unit row 3, which holds
		// no child, the rest is split 60:20 between the keypad and the action row. For example,
		// 505 units left gives 480 star units: 360 for the keypad and 120 for the actions.
		grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Star) });
		grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
		grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Star) });

		var operationLabel = new Label
		{
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.End,
			Margin = new Thickness(10),
			FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
		};
		Grid.SetRow(operationLabel, 0);
		operationLabel.SetBinding(Label.TextProperty, new Binding("OperationText"));
		grid.Children.Add(operationLabel);

		var displayGrid = new Grid { Margin = new Thickness(5) };
		Grid.SetRow(displayGrid, 1);
		displayGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		// The frame holding the entry takes four fifths of the width, and the clear button in
		// column 1 takes one fifth.
		displayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
		displayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

		Grid.SetRow(controlFrame, 0);
		Grid.SetColumn(controlFrame, 0);
		controlFrame.Style = (Style)FindResource("CTFrame");
		controlFrame.Margin = new Thickness(5, 0, 5, 0);
		controlFrame.Padding = new Thickness(0);

		var entryGrid = new Grid
		{
			Style = (Style)FindResource("NumUpDownGrid"),
			Margin = new Thickness(1)
		};
		entryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		entryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

		Grid.SetColumn(contentEntry, 0);
		Grid.SetRow(contentEntry, 0);
		contentEntry.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry));
		contentEntry.Style = (Style)FindResource("CTEntry");
		contentEntry.Margin = new Thickness(5, 0, 5, 0);
		contentEntry.HorizontalTextAlignment = TextAlignment.End;
		// Entry.Text binds two-way by default, so typing into the display also writes back to
		// CalcResult.
		contentEntry.SetBinding(Entry.TextProperty, new Binding("CalcResult"));
		entryGrid.Children.Add(contentEntry);

		controlFrame.Content = entryGrid;
		displayGrid.Children.Add(controlFrame);

		var clearButton = CreateCalculatorButton(0, 1, "C");
		clearButton.Margin = new Thickness(5, 0, 5, 0);
		clearButton.SetBinding(Button.CommandProperty, new Binding("ClearButtonCommand"));
		displayGrid.Children.Add(clearButton);

		grid.Children.Add(displayGrid);

		var keypadGrid = new Grid
		{
			Margin = new Thickness(5),
			ColumnSpacing = 5,
			RowSpacing = 5
		};
		Grid.SetRow(keypadGrid, 2);
		// Four equal star rows and four equal star columns give sixteen same-sized cells, one for
		// each AddKeypadButton call below.
		for (int i = 0; i < 4; i++)
		{
			keypadGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		}
		for (int i = 0; i < 4; i++)
		{
			keypadGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		}

		AddKeypadButton(keypadGrid, 0, 0, "7");
		AddKeypadButton(keypadGrid, 0, 1, "8");
		AddKeypadButton(keypadGrid, 0, 2, "9");
		AddKeypadButton(keypadGrid, 0, 3, "/");
		AddKeypadButton(keypadGrid, 1, 0, "4");
		AddKeypadButton(keypadGrid, 1, 1, "5");
		AddKeypadButton(keypadGrid, 1, 2, "6");
		AddKeypadButton(keypadGrid, 1, 3, "X");
		AddKeypadButton(keypadGrid, 2, 0, "1");
		AddKeypadButton(keypadGrid, 2, 1, "2");
		AddKeypadButton(keypadGrid, 2, 2, "3");
		AddKeypadButton(keypadGrid, 2, 3, "+");
		AddKeypadButton(keypadGrid, 3, 0, ".");
		AddKeypadButton(keypadGrid, 3, 1, "0");
		AddKeypadButton(keypadGrid, 3, 2, "=");
		AddKeypadButton(keypadGrid, 3, 3, "-");

		grid.Children.Add(keypadGrid);

		var actionGrid = new Grid
		{
			Margin = new Thickness(5),
			ColumnSpacing = 5,
			RowSpacing = 5
		};
		Grid.SetRow(actionGrid, 4);
		actionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		// Three equal columns hold Copy, Add and Close from left to right.
		actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

		var copyButton = CreateCalculatorButton(0, 0, "Copy");
		copyButton.SetBinding(Button.CommandProperty, new Binding("CopyCommand"));
		actionGrid.Children.Add(copyButton);

		var addButton = CreateCalculatorButton(0, 1, "Add");
		addButton.SetBinding(Button.CommandProperty, new Binding("AddCommand"));
		actionGrid.Children.Add(addButton);

		var closeButton = CreateCalculatorButton(0, 2, "Close");
		closeButton.SetBinding(Button.CommandProperty, new Binding("BackCommand"));
		actionGrid.Children.Add(closeButton);

		grid.Children.Add(actionGrid);

		return grid;
	}

	/// <summary>
	/// Digit, operator, dot and equals keys are all wired the same way. They differ only in
	/// position and text, so the shared command must tell the keys apart from its parameter.
	/// </summary>
	private void AddKeypadButton(Grid keypadGrid, int row, int column, string text)
	{
		var button = CreateCalculatorButton(row, column, text);
		button.SetBinding(Button.CommandProperty, new Binding("CalcButtonCommand"));
		// The "." path with a Self source passes the Button itself as CommandParameter. The
		// command receives the pressed button, for example the one whose Text is "X", and not just
		// a string.
		button.SetBinding(Button.CommandParameterProperty, new Binding(".", source: RelativeBindingSource.Self));
		keypadGrid.Children.Add(button);
	}

	/// <summary>
	/// Returns a styled button already placed at the given row and column. The caller still has to
	/// add it to a grid and bind its command.
	/// </summary>
	private Button CreateCalculatorButton(int row, int column, string text)
	{
		var button = new Button
		{
			Text = text,
			Style = (Style)FindResource("CalculatorButton")
		};
		Grid.SetRow(button, row);
		Grid.SetColumn(button, column);
		return button;
	}
}
