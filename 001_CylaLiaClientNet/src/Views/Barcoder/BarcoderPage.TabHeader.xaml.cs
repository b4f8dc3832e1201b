/*
 * Builds the buttons used as tab headers on the barcoder page. Each button binds Title, Command
 * and IsSelected from its item. Two data triggers on IsSelected swap the background and text
 * colors, and also swap in a visual state group list so the Normal and PointerOver states carry
 * the same colors. Colors are looked up by key, first in the page's resources, then in the
 * application's.
 */
using CylaLia.Client.Net.ViewModels.Barcoder;

namespace CylaLia.Client.Net.Views.Barcoder;

public partial class BarcoderPage : ContentPage
{
    /// <summary>
    /// The template calls CreateTabButton once per item, so each item gets its own button and its
    /// own triggers.
    /// </summary>
    private DataTemplate CreateTabButtonTemplate()
    {
        return new DataTemplate(CreateTabButton);
    }

    private Button CreateTabButton()
    {
        var button = new Button { CornerRadius = 0 };
        button.SetBinding(Button.TextProperty, "Title");
        button.SetBinding(Button.CommandProperty, "Command");

        // Looked up once per button. A missing key yields null, which is then used as the setter
        // value.
        var mainAccent = FindResource("MainAccent");
        var buttonTextColor = FindResource("ButtonTextColor");

        // Selected means an accent background with the button text color.
        var selectedTrigger = new DataTrigger(typeof(Button))
        {
            Binding = new Binding("IsSelected"),
            Value = "true"
        };
        selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = mainAccent });
        selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = mainAccent });
        selectedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = buttonTextColor });
        // Both states use the given colors, so hovering over a tab looks the same as resting on
        // it.
        selectedTrigger.Setters.Add(new Setter
        {
            Property = VisualStateManager.VisualStateGroupsProperty,
            Value = CreateStateGroups(mainAccent, buttonTextColor)
        });
        button.Triggers.Add(selectedTrigger);

        var unselectedTrigger = new DataTrigger(typeof(Button))
        {
            Binding = new Binding("IsSelected"),
            Value = "false"
        };
        // Unselected is the inverse: a clear background with accent-colored text. Both the color
        // and brush background properties are set.
        unselectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
        unselectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = Brush.Transparent });
        unselectedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = mainAccent });
        unselectedTrigger.Setters.Add(new Setter
        {
            Property = VisualStateManager.VisualStateGroupsProperty,
            Value = CreateStateGroups(Colors.Transparent, mainAccent)
        });
        button.Triggers.Add(unselectedTrigger);

        return button;
    }

    /// <summary>
    /// Returns a fresh list on each call, so the two triggers never share state objects.
    /// </summary>
    private static VisualStateGroupList CreateStateGroups(object backgroundColor, object textColor)
    {
        var commonStates = new VisualStateGroup { Name = "CommonStates" };

        var normal = new VisualState { Name = "Normal" };
        normal.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = backgroundColor });
        normal.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = textColor });
        commonStates.States.Add(normal);

        var pointerOver = new VisualState { Name = "PointerOver" };
        pointerOver.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = backgroundColor });
        pointerOver.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = textColor });
        commonStates.States.Add(pointerOver);

        var groups = new VisualStateGroupList();
        groups.Add(commonStates);
        return groups;
    }

    /// <summary>
    /// Page resources win over application resources with the same key. Returns null if neither has
    /// it.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
