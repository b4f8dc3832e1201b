/*
 * One editable option row in a survey form. Text and CanRemove raise PropertyChanged from their
 * setters, so bound entry fields and remove buttons stay in step.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.Models
{
    public class SurveyOptionInputItem : INotifyPropertyChanged
    {
        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public bool CanRemove
        {
            get => _canRemove;
            set
            {
                _canRemove = value;
                OnPropertyChanged(nameof(CanRemove));
            }
        }

        /// <summary>
        /// Set by whoever builds the row. It is a plain property, so assigning it raises no change
        /// notification.
        /// </summary>
        public ICommand RemoveCommand { get; set; }

        private string _text;
        private bool _canRemove;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
