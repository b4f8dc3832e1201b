using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Converters
{
    /// <summary>
    /// True when a barcode variable (by its Id) may be edited or deleted: every variable except the
    /// built-in BARCODE input, which has Id 0 (BarcodeDecoderHeader.Init).
    /// </summary>
    public class BarcodeVariableToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is int id && id == 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
