/*
 * Wraps a label and a button in a reusable MAUI view. Changes to the bindable title and alignment
 * properties are pushed onto MainLabel through static change callbacks, and MainButton clicks are
 * re-raised as OnButtonClicked with this view as sender.
 */
using System.Windows.Input;

namespace CylaLia.Client.Net.Views.Controls
{
    public partial class CT_ButtonWithFrame : global::Microsoft.Maui.Controls.ContentView
    {
        /// <summary>
        /// Defaults to an empty string; each change runs TitleTextPropertyChanged, which copies the
        /// new value into MainLabel.Text.
        /// </summary>
        public static BindableProperty TitleTextProperty = BindableProperty.Create("TitleText", typeof(string), typeof(CT_ButtonWithFrame), "", BindingMode.TwoWay, null, TitleTextPropertyChanged, null, null, null);
        public static BindableProperty LabelHorizontalTextAlignmentProperty = BindableProperty.Create("LabelHorizontalTextAlignment", typeof(TextAlignment), typeof(CT_ButtonWithFrame), global::Microsoft.Maui.TextAlignment.Start, BindingMode.TwoWay, null, LabelHorizontalTextAlignmentPropertyChanged, null, null, null);
        /// <summary>
        /// Has no change callback, so setting it only stores the command in the property.
        /// </summary>
        public static BindableProperty ButtonCommandProperty = BindableProperty.Create("ButtonCommand", typeof(ICommand), typeof(CT_ButtonWithFrame), null, BindingMode.OneWay, null, null, null, null, null);
        public CT_ButtonWithFrame()
        {
            InitializeComponent();
        }

        public string? TitleText
        {
            get
            {
                return GetValue(TitleTextProperty)?.ToString();
            }
            set
            {
                SetValue(TitleTextProperty, value);
            }
        }
        public TextAlignment LabelHorizontalTextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(LabelHorizontalTextAlignmentProperty);
            }
            set
            {
                SetValue(LabelHorizontalTextAlignmentProperty, value);
            }
        }
        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null value leaves the label's previous text in place rather than clearing it.
            if (newValue == null)
                return;
            var view = (CT_ButtonWithFrame)bindable;
            view.MainLabel.Text = newValue.ToString();
        }
        private static void LabelHorizontalTextAlignmentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CT_ButtonWithFrame)bindable;
            if (newValue == null) return;
            view.MainLabel.HorizontalTextAlignment = (TextAlignment)newValue;
        }
        public void SetButtonCTName(string name)
        {
            // The name is set on the inner button, not on this wrapper view.
            MainButton.SetValue(CTControl.CTNameProperty, name);
        }

        public delegate void ButtonClickedHandler(object sender, EventArgs e);
        public event ButtonClickedHandler? OnButtonClicked;
        private void MainButton_Clicked(object sender, EventArgs e)
        {
            // Passes this view as the sender instead of the inner button, so subscribers see the
            // wrapper.
            OnButtonClicked?.Invoke(this, e);
        }

        public ICommand ButtonCommand 
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value); 
        }
    }
}
