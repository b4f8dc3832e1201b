/*
 * Negates a boolean for one-way bindings; null passes through as null, a non-boolean value throws
 * on the cast, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Converters
{
    /// <summary>
    /// Inversed boolean converter
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            bool tmp = (bool)value;
            return !tmp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
