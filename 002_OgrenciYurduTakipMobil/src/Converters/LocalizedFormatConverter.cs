using System.Globalization;
using Microsoft.Maui.Controls;
using OgrenciYurduTakipMobil.Helpers;

namespace OgrenciYurduTakipMobil.Converters;

public partial class LocalizedFormatConverter : IValueConverter
{
    /// <summary>
    /// Shared instance so XAML can reference it statically instead of creating one per use.
    /// </summary>
    public static readonly LocalizedFormatConverter Instance = new();

    /// <summary>
    /// The parameter is a resource key whose text is a format, e.g. "{0} öğrenci"; the value fills
    /// it. Without a key the value passes unchanged.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        parameter is string key ? string.Format(culture, LocalizationService.GetString(key), value) : value;

    /// <summary>
    /// One-way only: converting back always yields null.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        null;
}
