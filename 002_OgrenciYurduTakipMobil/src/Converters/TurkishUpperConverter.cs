/*
 * Turns any bound value into text and upper-cases it with tr-TR rules, whatever the device or
 * binding culture is. It only works one way.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace OgrenciYurduTakipMobil.Converters;

/// <summary>Türkçe'de harf dönüşümü (i→İ, ı→I vb.) ile büyük harf.</summary>
public class TurkishUpperConverter : IValueConverter
{
    private static readonly CultureInfo TrCulture = CultureInfo.GetCultureInfo("tr-TR");

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A non-string value is upper-cased through its ToString text; null stays null.
        var text = value as string ?? value?.ToString();
        if (string.IsNullOrEmpty(text))
            return text;

        return text.ToUpper(TrCulture);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        null;
}
