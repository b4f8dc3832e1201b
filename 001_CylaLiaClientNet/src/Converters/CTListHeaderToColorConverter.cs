/*
 * Chooses a header color for a list item in a MAUI binding, based on flag properties of a
 * SubBusinessItemContainer. Convert picks a ColorTemplate from the item's properties, and the
 * binding parameter names which color is wanted. GetColor joins the two into a key and looks it up
 * in ColorsDict, a static table built once from the application's resources.
 */
using CylaLia.Client.Net.CTBusinessItem;
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Converters
{
    internal class CTListHeaderToColorConverter : IValueConverter
    {
        /// <summary>
        /// Each member's name is the prefix of the ColorsDict keys, so renaming a member changes
        /// which keys are looked up.
        /// </summary>
        private enum ColorTemplate
        {
            Default,
            Completed,
            NonClickAble
        }

        private static Dictionary<string, Color> _colorsDict;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var businessObjectInfo = value as SubBusinessItemContainer;
            // The parameter must be "Background" or "HighlightedText", because any other value
            // builds a key that ColorsDict lacks and the lookup throws.
            var colorDestination = (string)parameter;

            if (businessObjectInfo != null)
            {
                // The checks run in order and the first match wins: STU, then Completed, then
                // NonClickAble, then Default.
                if (businessObjectInfo.Properties.Exists(p => p.Name.Equals("Completed", StringComparison.InvariantCultureIgnoreCase)))
                {
                    if (businessObjectInfo.Properties.Exists(p => p.Name.Equals("UoM", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var uom = businessObjectInfo["UoM"]?.ToString();
                        // An item with a Completed property and UoM "STU" gets Default colors,
                        // even if it is also marked completed or non-clickable.
                        if (uom != null && uom.Equals("STU", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return GetColor(colorDestination, ColorTemplate.Default);

                        }
                    }
                    var value1 = businessObjectInfo["Completed"];
                    // A flag counts as set only when its value's text is exactly "1", so values
                    // such as true or 2 fall through.
                    if (value1 != null && value1.ToString().Equals("1", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return GetColor(colorDestination, ColorTemplate.Completed);
                    }
                }

                if (businessObjectInfo.Properties.Exists(p => p.Name.Equals("NonClickAble", StringComparison.InvariantCultureIgnoreCase)))
                {
                    var nonClickAbleValue = businessObjectInfo["NonClickAble"];
                    if (nonClickAbleValue != null && nonClickAbleValue.ToString().Equals("1", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return GetColor(colorDestination, ColorTemplate.NonClickAble);
                    }
                }
            }

            return GetColor(colorDestination, ColorTemplate.Default);
        }

        private Color GetColor(string colorDestination, ColorTemplate template)
        {
            // For example, Completed with "Background" gives the key "CompletedBackground".
            var dictionaryKey = $"{template}{colorDestination}";
            return ColorsDict[dictionaryKey];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way, so values are never converted back.
            return string.Empty;
        }

        public static Dictionary<string, Color> ColorsDict
        {
            get
            {
                // The table is filled on first access and then reused, so later changes to these
                // application resources are not picked up.
                if (_colorsDict == null)
                {
                    _colorsDict = new Dictionary<string, Color>()
                    {
                        { $"{ColorTemplate.Default}Background", Application.Current.Resources["BackgroundColor"] as Color},
                        { $"{ColorTemplate.Default}HighlightedText", Application.Current.Resources["TextColor"] as Color},
                        { $"{ColorTemplate.Completed}Background", Application.Current.Resources["LightBackgroundGreen"] as Color},
                        { $"{ColorTemplate.Completed}HighlightedText", Application.Current.Resources["TextGreen"] as Color},
                        { $"{ColorTemplate.NonClickAble}Background", Application.Current.Resources["BackgroundColorGrey"] as Color},
                        { $"{ColorTemplate.NonClickAble}HighlightedText", Application.Current.Resources["TextGrey"] as Color},
                    };
                }

                return _colorsDict;
            }
        }
    }
}
