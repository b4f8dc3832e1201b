/*
 * Turns a highlight name into a colour from the application resources for list templates. The
 * parameter, compared ignoring case, chooses "Background" (also when empty) or "HighlightedText".
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Globalization;

namespace CylaLia.Client.Net.Converters
{
    class CTListTemplateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values are cast to string, so other types throw. "HighlightedGreen" and
            // "HighlightedBlue" match case-sensitively; any other name keeps the default,
            // BackgroundColor for backgrounds and TextColor for text, and an unknown parameter
            // returns BackgroundColor.
            string strColor = (string)value;
            string strColorType = (string)parameter;
            if (string.IsNullOrEmpty(strColorType))
            {
                strColorType = "Background";
            }
            var color = Application.Current.Resources["BackgroundColor"] as Color;
            if (strColorType.Equals("Background", StringComparison.InvariantCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(strColor))
                {

                    switch (strColor)
                    {
                        case "HighlightedGreen": { color = Application.Current.Resources["LightBackgroundGreen"] as Color; break; }
                        case "HighlightedBlue": { color = Application.Current.Resources["MainAccentLightBackground"] as Color; break; }
                    }
                }
            }
            if (strColorType.Equals("HighlightedText", StringComparison.InvariantCultureIgnoreCase))
            {
                color = Application.Current.Resources["TextColor"] as Color;
                if (!string.IsNullOrEmpty(strColor))
                {
                    switch (strColor)
                    {
                        case "HighlightedGreen": { color = Application.Current.Resources["TextGreen"] as Color; break; }
                        case "HighlightedBlue": { color = Application.Current.Resources["TextBlue"] as Color; break; }
                    }
                }
            }
            return color;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {             
            // The reverse conversion always gives an empty string.
            return string.Empty;
        }
    }
}
