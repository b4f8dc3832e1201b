using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Converters
{
    /// <summary>
    /// Background of a rule row while it is dragged: the light accent colour of the theme, otherwise
    /// transparent.
    /// </summary>
    public class BarcoderDragBool2ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is true && Application.Current != null
                && Application.Current.Resources.TryGetValue("MainAccentLightBackground", out var color))
            {
                return color;
            }
            return Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
