/*
 * Holds one tab's fixed key, title and icon, set once in the constructor, plus an IsActive flag
 * that other code flips to mark the current tab.
 */
using System.ComponentModel;

namespace OgrenciYurduTakipMobil.Controls;

public class StudentTabItem : INotifyPropertyChanged
{
    private readonly string _key;
    private readonly string _title;
    private readonly string _icon;

    private bool _isActive;

    public StudentTabItem(string key, string title, string icon)
    {
        _key = key;
        _title = title;
        _icon = icon;
    }

    public string Key => _key;
    public string Title => _title;
    public string Icon => _icon;

    public bool IsActive
    {
        get => _isActive;
        set
        {
            // PropertyChanged fires only on a real change, so setting IsActive to its current
            // value again redraws nothing.
            if (_isActive == value)
                return;

            _isActive = value;
            OnPropertyChanged(nameof(IsActive));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
