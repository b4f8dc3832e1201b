/*
 * Wraps a checkbox and a label from the XAML layout into one reusable view with bindable checked,
 * enabled and title properties. The property-changed callbacks copy new values into the inner
 * ContentCheckBox and ContentLabel. The constructor also binds the inner checkbox back to this
 * view, so a tap inside updates IsChecked and reaches any outside bindings.
 */
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Views.Controls
{
    public partial class CT_CheckBox : ContentView
    {
        /// <summary>
        /// Defaults to unchecked, and TwoWay lets a page binding receive changes made by tapping
        /// the inner checkbox.
        /// </summary>
        public static BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked), typeof(bool), typeof(CT_CheckBox), false,
            BindingMode.TwoWay, propertyChanged: IsCheckedPropertyChanged);

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
        /// <summary>
        /// Defaults to true, so the inner checkbox starts enabled until a binding or setter turns
        /// it off.
        /// </summary>
        public static BindableProperty IsCheckboxEnabledProperty = BindableProperty.Create(nameof(IsCheckboxEnabled), typeof(bool), typeof(CT_CheckBox), true, BindingMode.TwoWay, propertyChanged: IsCheckboxEnabledPropertyChanged);

        public bool IsCheckboxEnabled
        {
            get => (bool)GetValue(IsCheckboxEnabledProperty);
            set => SetValue(IsCheckboxEnabledProperty, value);
        }
        private static void IsCheckboxEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CT_CheckBox myControl = (CT_CheckBox)bindable;
            myControl.ContentCheckBox.IsEnabled = (bool)newValue;
        }

        /// <summary>
        /// Both this callback and the constructor binding write the same value, and since
        /// BindableObject raises no change for an equal value the two do not loop.
        /// </summary>
        private static void IsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CT_CheckBox myControl = (CT_CheckBox)bindable;
            myControl.ContentCheckBox.IsChecked = (bool)newValue;
        }

        public static BindableProperty TitleTextProperty = BindableProperty.Create(
                    "TitleText", typeof(string), typeof(CT_CheckBox), "", BindingMode.TwoWay, propertyChanged: TitleTextPropertyChanged);

        public string TitleText
        {
            get { return GetValue(TitleTextProperty)?.ToString(); }
            set { SetValue(TitleTextProperty, value); }
        }

        /// <summary>
        /// The label exists only after InitializeComponent, so the null check skips updates that
        /// arrive before the layout is built.
        /// </summary>
        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CT_CheckBox myControl = (CT_CheckBox)bindable;
            if (myControl.ContentLabel != null)
                myControl.ContentLabel.Text = newValue?.ToString();
        }

        public CT_CheckBox()
        {
            InitializeComponent();

            // Binding with this view as source sends taps on the inner checkbox back into
            // IsChecked.
            ContentCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding
            {
                Source = this,
                Path = "IsChecked",
                Mode = BindingMode.TwoWay
            });
            ContentCheckBox.SetBinding(CheckBox.IsEnabledProperty, new Binding
            {
                Source = this,
                Path = "IsCheckboxEnabled",
                Mode = BindingMode.TwoWay
            });
        }
    }
}
