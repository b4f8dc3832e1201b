/*
 * Wraps any bound value, null included, in a new one-item list for bindings that expect a
 * collection; the conversion is one-way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Converters
{
    /// <summary>
    /// Create one item list 
    /// </summary>
    public class OneItemListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new List<object> { value };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
