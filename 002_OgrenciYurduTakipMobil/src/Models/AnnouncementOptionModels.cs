/*
 * Defines two shapes of an announcement image template: a plain data object, and a list item that
 * adds a selection flag. The flag raises PropertyChanged, so a bound list can show which template
 * is picked. Both build their image address by prefixing the API base address to the relative
 * path.
 */
using System.ComponentModel;

namespace OgrenciYurduTakipMobil.Models
{
    public class AnnouncementTemplateOptionDto
    {
        public string Name { get; set; } = null!;
        public string ImagePath { get; set; } = null!;

        public string ImageUrl => $"{OpenTakipApi.BaseUrl}{ImagePath}";
    }
    public class AnnouncementTemplateOptionItem : INotifyPropertyChanged
    {
        public string Name { get; set; } = null!;
        public string ImagePath { get; set; } = null!;

        public string ImageUrl => $"{OpenTakipApi.BaseUrl}{ImagePath}";

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
