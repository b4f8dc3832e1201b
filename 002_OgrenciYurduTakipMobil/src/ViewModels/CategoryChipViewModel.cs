/*
 * Represents one selectable chip in a category row: an identifying Value, a label localized from
 * DisplayKey, a glyph and the command that selects it.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public class CategoryChipViewModel : INotifyPropertyChanged
    {
        private bool _isSelected;

        public string Value { get; init; }
        public string DisplayKey { get; init; }
        /// <summary>
        /// The label is looked up again on every read. No change is raised for it, so a language
        /// switch shows only when the view re-reads it.
        /// </summary>
        public string Display => Helpers.LocalizationService.GetString(DisplayKey);
        public string Glyph { get; init; }
        public ICommand SelectCommand { get; init; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // An unchanged value returns early, so PropertyChanged fires only on a real
                // change.
                if (_isSelected == value)
                    return;
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
