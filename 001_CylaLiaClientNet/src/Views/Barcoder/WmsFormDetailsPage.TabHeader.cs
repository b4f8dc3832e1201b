/*
 * Builds in code the tab header button for WmsFormDetailsPage: a Button bound to Title and Command
 * whose look follows the bound IsSelected value. Two data triggers set accent or transparent
 * colors, and each also swaps in its own visual state groups so the Normal and PointerOver states
 * reapply the same colors. Colors are looked up by key in the application resources while the
 * button is being built.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Views.Barcoder
{
    public partial class WmsFormDetailsPage : ContentPage
    {
        private sealed partial class TabHeaderTemplate
        {
            /// <summary>
            /// Builds a new Button on every call, so each tab gets its own instance and its own
            /// triggers.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var button = new Button();
                button.SetBinding(Button.TextProperty, "Title");
                button.SetBinding(Button.CommandProperty, "Command");
                button.CornerRadius = 0;

                // Both triggers bind the same IsSelected path and differ only in the compared
                // value, so at most one of them applies at a time.
                var selectedTrigger = new DataTrigger(typeof(Button))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "true"
                };
                selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Resource("MainAccent") });
                selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = Resource("MainAccent") });
                selectedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Resource("ButtonTextColor") });
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualStateManager.VisualStateGroupsProperty,
                    Value = CreateStates(Resource("MainAccent"), Resource("ButtonTextColor"))
                });
                button.Triggers.Add(selectedTrigger);

                var unselectedTrigger = new DataTrigger(typeof(Button))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "false"
                };
                // The unselected tab is transparent and uses the accent color for its text, the
                // reverse of the selected tab.
                unselectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
                unselectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundProperty, Value = Brush.Transparent });
                unselectedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Resource("MainAccent") });
                unselectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualStateManager.VisualStateGroupsProperty,
                    Value = CreateStates(Colors.Transparent, Resource("MainAccent"))
                });
                button.Triggers.Add(unselectedTrigger);

                return button;
            }

            /// <summary>
            /// Builds a new list on every call because each trigger needs its own group. Normal and
            /// PointerOver get identical colors, so hovering leaves the tab's look unchanged.
            /// </summary>
            private static VisualStateGroupList CreateStates(object background, object textColor)
            {
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(CreateState("Normal", background, textColor));
                commonStates.States.Add(CreateState("PointerOver", background, textColor));

                var groups = new VisualStateGroupList();
                groups.Add(commonStates);
                return groups;
            }

            private static VisualState CreateState(string name, object background, object textColor)
            {
                var state = new VisualState { Name = name };
                state.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = background });
                state.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = textColor });
                return state;
            }

            private static object Resource(string key)
            {
                // Gives null when there is no current application or the key is missing, and that
                // null is then used as the setter value.
                return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
            }
        }
    }
}
