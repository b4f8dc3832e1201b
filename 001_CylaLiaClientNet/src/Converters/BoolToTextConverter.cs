using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Converters
{
    /// <summary>
    /// Shows a flag as "Yes" or "No" (decoder list, Enabled column).
    /// </summary>
    public class BoolToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? "Yes" : "No";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
