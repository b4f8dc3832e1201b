using Microsoft.Maui.Controls;

namespace OgrenciYurduTakipMobil.Converters;

public partial class LocalizedFormatConverter : IValueConverter
{
    /// <summary>
    /// Shared instance so XAML can reference it statically instead of creating one per use.
    /// </summary>
    public static readonly LocalizedFormatConverter Instance = new();
}
