using System.ComponentModel;
using System.Globalization;
using System.Resources;
using OgrenciYurduTakipMobil.Resources.Strings;

namespace OgrenciYurduTakipMobil.Helpers;

public class LocalizationResourceManager : INotifyPropertyChanged
{
    public static LocalizationResourceManager Instance { get; } = new();

    private ResourceManager _resourceManager = AppResources.ResourceManager;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// A missing key returns the key itself, so untranslated text shows its key instead of null.
    /// </summary>
    public string this[string resourceKey] =>
        _resourceManager.GetString(resourceKey) ?? resourceKey;

    /// <summary>
    /// Makes the culture the UI culture of every thread, then tells every binding on it to read again.
    /// </summary>
    public void SetCulture(CultureInfo culture)
    {
        CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = culture;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }
}
