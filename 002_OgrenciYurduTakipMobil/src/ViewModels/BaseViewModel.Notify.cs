using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public partial class BaseViewModel
    {
        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs. Returns whether it
        /// changed, so setters can re-announce derived properties.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
