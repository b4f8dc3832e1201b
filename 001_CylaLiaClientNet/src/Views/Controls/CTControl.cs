/*
 * Holds five settable values on a MAUI BindableObject: three strings, one flag and a parent
 * control name. Each public property is a typed wrapper that reads and writes its static
 * BindableProperty through GetValue and SetValue, so the values can be bound and styled like any
 * MAUI property. Every registration sets TwoWay as the default binding mode.
 */
namespace CylaLia.Client.Net.Views.Controls
{
    public class CTControl :
        Microsoft.Maui.Controls.BindableObject
    {

        public string CTName
        {
            // The registration's default is null, so this returns null until a value is set or
            // bound.
            get { return (string)GetValue(CTNameProperty); }
            set { SetValue(CTNameProperty, value); }
        }

        public string CTOption
        {
            get { return (string)GetValue(CTOptionProperty); }
            set { SetValue(CTOptionProperty, value); }
        }

        public bool CTDoNotSetCustomBindings
        {
            // The registered default is false, so reading this before any assignment unboxes false
            // rather than null.
            get { return (bool)GetValue(CTDoNotSetCustomBindingsProperty); }
            set { SetValue(CTDoNotSetCustomBindingsProperty, value); }
        }

        public string CTCommandId
        {
            get { return (string)GetValue(CTCommandIdProperty); }
            set { SetValue(CTCommandIdProperty, value); }
        }

        public string CTParentControlName
        {
            get { return (string)GetValue(CTParentControlNameProperty); }
            set { SetValue(CTParentControlNameProperty, value); }
        }

        /// <summary>
        /// The name passed to Create matches the wrapper property so that bindings by name resolve.
        /// TwoWay makes bindings that set no mode of their own also write changes back to their
        /// source.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty CTNameProperty =
           Microsoft.Maui.Controls.BindableProperty.Create("CTName", typeof(string), typeof(CTControl), null, Microsoft.Maui.Controls.BindingMode.TwoWay);

        public static readonly Microsoft.Maui.Controls.BindableProperty CTOptionProperty =
           Microsoft.Maui.Controls.BindableProperty.Create("CTOption", typeof(string), typeof(CTControl), null, Microsoft.Maui.Controls.BindingMode.TwoWay);

        public static readonly Microsoft.Maui.Controls.BindableProperty CTDoNotSetCustomBindingsProperty =
           Microsoft.Maui.Controls.BindableProperty.Create("CTDoNotSetCustomBindings", typeof(bool), typeof(CTControl), false, Microsoft.Maui.Controls.BindingMode.TwoWay);

        public static readonly Microsoft.Maui.Controls.BindableProperty CTCommandIdProperty =
           Microsoft.Maui.Controls.BindableProperty.Create("CTCommandId", typeof(string), typeof(CTControl), null, Microsoft.Maui.Controls.BindingMode.TwoWay);

        public static readonly Microsoft.Maui.Controls.BindableProperty CTParentControlNameProperty =
          Microsoft.Maui.Controls.BindableProperty.Create("CTParentControlName", typeof(string), typeof(CTControl), null, Microsoft.Maui.Controls.BindingMode.TwoWay);
    }
}
