using CylaLia.Client.Net.ViewModels;
using System.Globalization;

namespace CylaLia.Client.Net.Views.Controls
{
    /// <summary>
    /// Entry holding a decimal. Typed text is read with the invariant culture, as
    /// PlainNumericEntryBehavior checks it, into NumericValue. A NumericValue set from outside
    /// (the +/- buttons, the scale, the scanner) is shown in NumericValueFormat with the view
    /// model's DecimalPlaces: "N" and 3 give "1,234.500". Typed text is left as it is until
    /// focus leaves.
    /// </summary>
    public class NumericTextBox : Entry
    {
        internal CT_NumericUpDownViewModel _vm;
        private bool _readingText;

        public static readonly BindableProperty NumericValueProperty =
            BindableProperty.Create(nameof(NumericValue),
                typeof(decimal),
                typeof(NumericTextBox),
                0m,
                BindingMode.TwoWay,
                propertyChanged: NumericValuePropertyChanged);

        public decimal NumericValue
        {
            get { return (decimal)GetValue(NumericValueProperty); }
            set { SetValue(NumericValueProperty, value); }
        }

        public string NumericValueFormat { get; set; } = "N";

        public NumericTextBox()
        {
            TextChanged += OnTextChanged;
            Unfocused += (s, e) => ShowNumericValue();
        }

        /// <summary>
        /// The first value is shown once the binding context is set; until then the text is
        /// empty.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (string.IsNullOrEmpty(Text))
            {
                ShowNumericValue();
            }
        }

        private static void NumericValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var textBox = (NumericTextBox)bindable;
            if (!textBox._readingText)
            {
                textBox.ShowNumericValue();
            }
        }

        private void ShowNumericValue()
        {
            Text = NumericValue.ToString(NumericValueFormat + _vm?.DecimalPlaces, CultureInfo.InvariantCulture);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!decimal.TryParse(e.NewTextValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var value))
            {
                return;
            }
            _readingText = true;
            try
            {
                NumericValue = value;
            }
            finally
            {
                _readingText = false;
            }
        }
    }
}
