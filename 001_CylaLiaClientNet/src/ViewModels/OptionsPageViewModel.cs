/*
 * Supplies the translated captions for the General, Documents, Scanner and Logs option sections.
 * They are filled once in the constructor from the translator that is current at that moment. A
 * language change made after construction does not reach an existing instance, because the only
 * method that reloads the captions is private and called only from the constructor. Each setter
 * raises PropertyChanged, so the view shows the captions as soon as they are set.
 */
using System.ComponentModel;

namespace CylaLia.Client.Net.ViewModels
{
    internal class OptionsPageViewModel : INotifyPropertyChanged
    {
        #region Props
        private string _lbGeneral;
        public string LbGeneral
        {
            get => _lbGeneral;
            set { _lbGeneral = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LbGeneral")); }
        }

        private string _lbDocuments;
        public string LbDocuments
        {
            get => _lbDocuments;
            set { _lbDocuments = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LbDocuments")); }
        }

        private string _lbScanner;
        public string LbScanner
        {
            get => _lbScanner;
            set { _lbScanner = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LbScanner")); }
        }

        private string _lbLogs;
        public string LbLogs
        {
            get => _lbLogs;
            set { _lbLogs = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LbLogs")); }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        public OptionsPageViewModel()
        {
            LoadTranslationStrings();
        }
        private void LoadTranslationStrings()
        {
            LbGeneral = Translations.Translator.CurrentTranslator.Translate("General");
            LbDocuments = Translations.Translator.CurrentTranslator.Translate("Documents");
            LbScanner = Translations.Translator.CurrentTranslator.Translate("Scanner");
            LbLogs = Translations.Translator.CurrentTranslator.Translate("Logs");
        }

    }
}
