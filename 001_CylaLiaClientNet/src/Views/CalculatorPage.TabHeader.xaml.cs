/*
 * Builds the option buttons for the calculator page's tab header in code. Each button binds Title
 * and Command from its item, and two data triggers on IsSelected switch it between an
 * accent-filled look and a transparent one with accent text. Colors come from FindResource, which
 * checks page resources before application resources. Each trigger also swaps in its own visual
 * state groups, built by CreateCommonStates, so that Normal and PointerOver keep the trigger's
 * colors.
 */
using CommunityToolkit.Maui.Views;

using CylaLia.Client.Net.ViewModels;
using NLog;
namespace CylaLia.Client.Net.Views
{
    public partial class CalculatorPage : ContentPage
    {
        public static Logger _logger = LogManager.GetCurrentClassLogger();

        private DataTemplate CreateOptionButtonTemplate()
        {
            // The factory runs once for each item the template is applied to, so every item gets
            // its own Button and its own pair of triggers.
            return new DataTemplate(() =>
            {
                var button = new Button
                {
                    CornerRadius = 0,
                    Margin = new Thickness(5),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
                };
                button.SetBinding(Button.TextProperty, new Binding("Title"));
                button.SetBinding(Button.CommandProperty, new Binding("Command"));

                var selectedTrigger = new DataTrigger(typeof(Button))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "true"
                };
                selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("MainAccent") });
                selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = FindResource("MainAccent") });
                selectedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = FindResource("ButtonTextColor") });
                // The Normal and PointerOver states get the same accent background and button text
                // color, so hovering over a selected button does not change its look.
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualStateManager.VisualStateGroupsProperty,
                    Value = CreateCommonStates(FindResource("MainAccent"), FindResource("ButtonTextColor"))
                });
                button.Triggers.Add(selectedTrigger);

                var unselectedTrigger = new DataTrigger(typeof(Button))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "false"
                };
                unselectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
                unselectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = Brush.Transparent });
                // Unselected buttons invert the selected look: a transparent background with
                // accent-colored text.
                unselectedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = FindResource("MainAccent") });
                unselectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualStateManager.VisualStateGroupsProperty,
                    Value = CreateCommonStates(Colors.Transparent, FindResource("MainAccent"))
                });
                button.Triggers.Add(unselectedTrigger);

                return button;
            });
        }

        /// <summary>
        /// Returns a new group list on every call, so each setter holds its own instance. Normal
        /// and PointerOver receive identical setters, and no other states are defined in the
        /// CommonStates group.
        /// </summary>
        private static VisualStateGroupList CreateCommonStates(object backgroundColor, object textColor)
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
        /// Page resources win over application resources when both define the key. If neither has
        /// it, null is returned and ends up as the setter's Value.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
