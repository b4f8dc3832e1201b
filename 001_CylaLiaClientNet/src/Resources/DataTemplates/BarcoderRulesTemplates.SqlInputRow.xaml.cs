/*
 * Builds the visual for one input-variable row of the barcoder rule editor: a framed three-column
 * grid with the variable's label, an entry for its test value, and Copy and Delete buttons. The
 * buttons take their commands from the edit-rule page view model and pass the row's own item.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using CylaLia.Client.Net.Views.Controls;
using CylaLia.Client.Net.ViewModels.Barcoder;

namespace CylaLia.Client.Net.Resources.DataTemplates;

public partial class BarcoderRulesTemplates : ResourceDictionary
{
	private static object LoadInputVariableRowTemplate()
	{
		var frame = new Frame();
		// The cast indexer lookup throws if the key is missing from application resources.
		frame.Style = (Style)Application.Current.Resources["CTFrame"];
		// A local value overrides the CTFrame style, so corners stay square.
		frame.CornerRadius = 0f;

		var grid = new Grid();
		grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

		var variableLabel = new Label { Margin = new Thickness(5) };
		Grid.SetColumn(variableLabel, 0);
		// Binds the whole Variable object, so the label shows its text conversion.
		variableLabel.SetBinding(Label.TextProperty, "Variable");
		variableLabel.VerticalOptions = LayoutOptions.Center;
		grid.Children.Add(variableLabel);

		var testValueEntry = new CT_Entry { Margin = new Thickness(5) };
		Grid.SetColumn(testValueEntry, 1);
		testValueEntry.SetBinding(CT_Entry.TextProperty, "Variable.TestValue");
		grid.Children.Add(testValueEntry);

		var buttonsLayout = new HorizontalStackLayout();
		Grid.SetRow(buttonsLayout, 0);
		Grid.SetColumn(buttonsLayout, 2);

		var copyButton = new Button { Margin = new Thickness(5), Text = "Copy" };
		copyButton.Style = (Style)Application.Current.Resources["ButtonInverted"];
		// Finds the nearest ancestor whose binding context is the page view model, because the
		// row's own context is only the item.
		copyButton.SetBinding(Button.CommandProperty, new Binding("CopyInputVariableCommand",
			source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BarcoderEditRulePageViewModel))));
		// "." sends the row item, telling the command which variable to act on.
		copyButton.SetBinding(Button.CommandParameterProperty, ".");
		buttonsLayout.Children.Add(copyButton);

		var deleteButton = new Button { Margin = new Thickness(5), Text = "Delete" };
		deleteButton.Style = (Style)Application.Current.Resources["ButtonInverted"];
		deleteButton.SetBinding(Button.CommandProperty, new Binding("DeleteInputVariableCommand",
			source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BarcoderEditRulePageViewModel))));
		deleteButton.SetBinding(Button.CommandParameterProperty, ".");
		buttonsLayout.Children.Add(deleteButton);

		grid.Children.Add(buttonsLayout);
		frame.Content = grid;
		return frame;
	}
}
