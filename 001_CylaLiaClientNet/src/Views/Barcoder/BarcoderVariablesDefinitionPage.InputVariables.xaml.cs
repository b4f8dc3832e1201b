/*
 * Builds in code the Input Variables panel of the barcoder variables page. It has a title row with
 * a GS1 decoder checkbox and a framed list of input variables with a New button. Every control
 * binds by path to the page's binding context, so the list, the checkbox and the button follow the
 * view model's InputVariablesCollection, Decoder.UseGs1Decoder and NewInputVariableCommand. Styles
 * and colors come from FindResource, which looks in page resources before application resources.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;
using CylaLia.Client.Net.Views.Controls;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderVariablesDefinitionPage : ContentPage
{
	private Grid CreateInputVariablesView()
	{
		var layout = new Grid();
		// A fixed 35-unit title row sits above a star row, and the star row gives all remaining
		// height to the list frame.
		layout.RowDefinitions.Add(new RowDefinition(new GridLength(35)));
		layout.RowDefinitions.Add(new RowDefinition(GridLength.Star));
		layout.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

		var titleGrid = new Grid { Margin = new Thickness(1) };
		Grid.SetRow(titleGrid, 0);
		Grid.SetColumn(titleGrid, 0);
		titleGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
		titleGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

		var useGs1CheckBox = new CT_CheckBox();
		Grid.SetRow(useGs1CheckBox, 0);
		Grid.SetColumn(useGs1CheckBox, 0);
		useGs1CheckBox.SetValue(CT_CheckBox.TitleTextProperty, "Use GS1 decoder");
		useGs1CheckBox.SetBinding(CT_CheckBox.IsCheckedProperty, "Decoder.UseGs1Decoder");
		useGs1CheckBox.VerticalOptions = LayoutOptions.Center;
		useGs1CheckBox.HorizontalOptions = LayoutOptions.Start;
		useGs1CheckBox.Margin = new Thickness(10, 0, 0, 0);
		titleGrid.Children.Add(useGs1CheckBox);

		// The label spans both title columns and is centered, so it overlaps the checkbox cell;
		// the checkbox stays clear at the left through its Start alignment and 10-unit left
		// margin.
		var titleLabel = new Label { Text = "Input Variables" };
		Grid.SetRow(titleLabel, 0);
		Grid.SetColumn(titleLabel, 0);
		Grid.SetColumnSpan(titleLabel, 2);
		titleLabel.Style = (Style)FindResource("LabelGridHighlight");
		titleLabel.HorizontalOptions = LayoutOptions.Center;
		titleLabel.VerticalOptions = LayoutOptions.Center;
		titleGrid.Children.Add(titleLabel);
		layout.Children.Add(titleGrid);

		var frame = new Frame { Style = (Style)FindResource("CTFrame") };
		frame.CornerRadius = 0f;
		Grid.SetRow(frame, 1);
		Grid.SetColumn(frame, 0);
		frame.Margin = new Thickness(10);

		var frameGrid = new Grid();
		frameGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
		frameGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

		var variablesView = new CollectionView();
		Grid.SetRow(variablesView, 0);
		// The list's items come from InputVariablesCollection on the page's binding context.
		variablesView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("InputVariablesCollection", BindingMode.TwoWay));

		var headerGrid = new Grid { BackgroundColor = (Color)FindResource("MainAccentLightBackground") };
		headerGrid.RowDefinitions.Add(new RowDefinition(new GridLength(35)));
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		// The first three columns share the width equally, and the fixed 160-unit fourth column
		// holds Action.
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(160)));
		headerGrid.Children.Add(CreateHeaderLabel("Name", 0));
		headerGrid.Children.Add(CreateHeaderLabel("GS1 Code", 1));
		headerGrid.Children.Add(CreateHeaderLabel("Pass to output", 2));
		headerGrid.Children.Add(CreateHeaderLabel("Action", 3));
		variablesView.Header = headerGrid;

		// A DataTemplate built from a factory calls CreateInputVariableItem to make a new view for
		// each displayed item.
		variablesView.ItemTemplate = new DataTemplate(CreateInputVariableItem);
		frameGrid.Children.Add(variablesView);

		var buttonsLayout = new HorizontalStackLayout { Margin = new Thickness(5) };
		Grid.SetRow(buttonsLayout, 1);

		var newButton = new Button { Text = "New" };
		newButton.Style = (Style)FindResource("ButtonInverted");
		newButton.SetBinding(Button.CommandProperty, "NewInputVariableCommand");
		// The checkbox writes Decoder.UseGs1Decoder, and this same property decides whether the
		// New button shows.
		newButton.SetBinding(VisualElement.IsVisibleProperty, "Decoder.UseGs1Decoder");
		newButton.Margin = new Thickness(5, 0, 5, 0);
		buttonsLayout.Children.Add(newButton);
		frameGrid.Children.Add(buttonsLayout);

		frame.Content = frameGrid;
		layout.Children.Add(frame);
		return layout;
	}

	/// <summary>
	/// Makes one centered, highlighted header cell for row 0 of the header grid at the given
	/// column.
	/// </summary>
	private Label CreateHeaderLabel(string text, int column)
	{
		var label = new Label
		{
			Margin = new Thickness(5),
			Text = text,
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(label, column);
		Grid.SetRow(label, 0);
		label.Style = (Style)FindResource("LabelGridHighlight");
		return label;
	}

	private object FindResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;
		// The null-conditional makes a missing Application.Current give null, and == true turns
		// that null into a miss. If neither resource dictionary has the key, null is returned and
		// the callers' casts give a null style.
		return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
	}
}
