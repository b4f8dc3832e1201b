/*
 * Picks a colour for a date: dates before 1 January 1918 get the BackgroundColor resource, while
 * later dates and null get TextColor; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace CylaLia.Client.Net.Converters
{
    public class DateColorConverter : IValueConverter
    {
        /// <summary>
        /// Read once when the type is first used, so application resources must be loaded by then.
        /// </summary>
        private readonly static Color _colorBackground = Application.Current.Resources["BackgroundColor"] as Color;
        private static readonly Color _colorText = Application.Current.Resources["TextColor"] as Color;
        private static DateTime _minCustomDateTime = new DateTime(1918, 01, 01);
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            var valueAsDate = (DateTime?)value;
            if (valueAsDate.HasValue && valueAsDate.Value < _minCustomDateTime)
            {
                return _colorBackground;
            }
            else
            {
                return _colorText;
            }

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
