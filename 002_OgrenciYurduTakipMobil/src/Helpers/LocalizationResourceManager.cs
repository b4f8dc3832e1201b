using System.ComponentModel;
using System.Resources;

namespace OgrenciYurduTakipMobil.Helpers;

public class LocalizationResourceManager : INotifyPropertyChanged
{
    public static LocalizationResourceManager Instance { get; } = new();

    private ResourceManager _resourceManager;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// A missing key returns the key itself, so untranslated text shows its key instead of null.
    /// </summary>
    public string this[string resourceKey] =>
        _resourceManager.GetString(resourceKey) ?? resourceKey;
}
