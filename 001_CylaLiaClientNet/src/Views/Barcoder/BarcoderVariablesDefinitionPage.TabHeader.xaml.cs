/*
 * Builds the item template for the tab header buttons. Each button binds its text and command to
 * an item's Title and Command, and two data triggers on IsSelected switch its colors: a selected
 * tab gets an accent fill with ButtonTextColor text, and an unselected tab gets a transparent fill
 * with accent text. Each trigger also installs its own visual state groups, so the Normal and
 * PointerOver states repeat that trigger's colors.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderVariablesDefinitionPage : ContentPage
{
	private DataTemplate CreateTabButtonTemplate()
	{
		return new DataTemplate(() =>
		{
			var button = new Button();
			button.SetBinding(Button.TextProperty, "Title");
			button.SetBinding(Button.CommandProperty, "Command");
			button.CornerRadius = 0;

			// These resources are looked up every time the template creates a button, and the same
			// values are used by both triggers below.
			var accent = FindResource("MainAccent");
			var buttonTextColor = FindResource("ButtonTextColor");

			var selectedTrigger = new DataTrigger(typeof(Button))
			{
				Binding = new Binding("IsSelected"),
				Value = "true"
			};
			selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = accent });
			selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = accent });
			selectedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = buttonTextColor });
			// The Normal and PointerOver states are built from the same colors as this trigger, so
			// hovering over a selected tab keeps the accent fill.
			selectedTrigger.Setters.Add(new Setter
			{
				Property = VisualStateManager.VisualStateGroupsProperty,
				Value = CreateCommonStates(accent, buttonTextColor)
			});
			button.Triggers.Add(selectedTrigger);

			var unselectedTrigger = new DataTrigger(typeof(Button))
			{
				Binding = new Binding("IsSelected"),
				Value = "false"
			};
			unselectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
			unselectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = Brush.Transparent });
			unselectedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = accent });
			// Unselected tabs reverse the selected scheme: a transparent fill with accent text,
			// which stays the same under pointer-over.
			unselectedTrigger.Setters.Add(new Setter
			{
				Property = VisualStateManager.VisualStateGroupsProperty,
				Value = CreateCommonStates(Colors.Transparent, accent)
			});
			button.Triggers.Add(unselectedTrigger);

			return button;
		});
	}

	/// <summary>
	/// Both states get the same setters, so pointer-over makes no visible change. Each call builds
	/// a new list, so the two triggers never share an instance.
	/// </summary>
	private static VisualStateGroupList CreateCommonStates(object backgroundColor, object textColor)
	{
		var group = new VisualStateGroup { Name = "CommonStates" };

		var normal = new VisualState { Name = "Normal" };
		normal.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = backgroundColor });
		normal.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = textColor });
		group.States.Add(normal);

		var pointerOver = new VisualState { Name = "PointerOver" };
		pointerOver.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = backgroundColor });
		pointerOver.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = textColor });
		group.States.Add(pointerOver);

		var groups = new VisualStateGroupList();
		groups.Add(group);
		return groups;
	}
}
