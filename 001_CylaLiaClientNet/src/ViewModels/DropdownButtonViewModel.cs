/*
 * Supplies the placeholder caption for a dropdown button. It is translated once when the view
 * model is built and exposed through a property that raises PropertyChanged.
 */
using CylaLia.Client.Net.Translations;
using System.ComponentModel;

namespace CylaLia.Client.Net.ViewModels
{
    internal class DropdownButtonViewModel : INotifyPropertyChanged
    {
        private string _labelPlaceholder;

        public string LabelPlaceholder
        {
            get { return _labelPlaceholder; }
            set
            {
                _labelPlaceholder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LabelPlaceholder)));
            }
        }

        public DropdownButtonViewModel()
        {
            LoadTranslations();
        }

        /// <summary>
        /// Runs only from the constructor, so a later change of translator does not update the
        /// caption.
        /// </summary>
        private void LoadTranslations()
        {

            LabelPlaceholder = Translator.CurrentTranslator.Translate("Select");
        }




        public event PropertyChangedEventHandler PropertyChanged;
    }
}
