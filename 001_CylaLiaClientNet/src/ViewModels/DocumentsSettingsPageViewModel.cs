/*
 * Backs a settings page for warehouse options on several document kinds: for each kind it holds a
 * flag for showing the warehouse, a default warehouse or bin-location string, and a translated
 * caption for each of them. The constructor fills in the captions and then loads the stored
 * values, in both cases through the property setters, so a bound view gets change notifications.
 * Save removes and then rewrites one fixed set of configuration keys from the backing fields, and
 * LoadData reads those same keys back. The save and cancel commands hand off to SettingsCommands,
 * and Save here is a separate public entry point.
 */
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Translations;
using NLog;
using System;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.ViewModels
{
    /// <summary>
    /// Holds eight bool flags, ten string defaults and one Lb caption for each of them. Every
    /// property setter stores the value and raises PropertyChanged unconditionally, even when the
    /// new value equals the old one, so bindings always refresh after an assignment.
    /// </summary>
    internal class DocumentsSettingsPageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static and shared by every instance under the name given here; within this class only
        /// Cancel writes to it.
        /// </summary>
        private static Logger log = LogManager.GetLogger("DocumentsSettingsPageViewModel");


        /// <summary>
        /// Save reads these backing fields directly rather than the properties, so saving raises no
        /// PropertyChanged events. The Lb fields hold captions only and are never saved.
        /// </summary>
        private string _lbShowWhsForGRPO;
        private bool _showWhsForGRPO;
        private string _lbDefaultWhsForGRPO;
        private string _defaultWhsForGRPO;
        private string _lbShowWhsForGoodsReceipt;
        private bool _showWhsForGoodsReceipt;
        private string _lbDefaultWhsForGoodsReceipt;
        private string _defaultWhsForGoodsReceipt;

        /// <summary>
        /// The ST group has separate source and destination flags and defaults, plus one
        /// bin-location string for request searches that has no matching show flag.
        /// </summary>
        private string _lbShowWhsForSTSource;
        private bool _showWhsForSTSource;
        private string _lbDefaultWhsForSTSource;
        private string _defaultWhsForSTSource;
        private string _lbShowWhsForSTDestination;
        private bool _showWhsForSTDestination;
        private string _lbDefaultWhsForSTDestination;
        private string _defaultWhsForSTDestination;
        private string _lbDefaultToBinCodeForSTRequestSearch;
        private string _defaultToBinCodeForSTRequestSearch;
        private string _lbShowWhsForDelivery;
        private bool _showWhsForDelivery;
        private string _lbDefaultWhsForDelivery;
        private string _defaultWhsForDelivery;
        private string _lbShowWhsForGoodsIssue;
        private bool _showWhsForGoodsIssue;
        private string _lbDefaultWhsForGoodsIssue;
        private string _defaultWhsForGoodsIssue;

        /// <summary>
        /// The production receipt pair follows the same flag-plus-default pattern as the groups
        /// above.
        /// </summary>
        private string _lbShowWhsForProductionReceipt;
        private bool _showWhsForProductionReceipt;
        private string _lbDefaultWhsForProductionReceipt;
        private string _defaultWhsForProductionReceipt;

        /// <summary>
        /// Pick and Pack has only a default and its caption, with no show flag, while the SU Pick
        /// and Pack variant has a flag, a default and captions for both.
        /// </summary>
        private string _lbDefaultWhsForPickAndPack;
        private string _defaultWhsForPickAndPack;
        private string _lbShowWhsForSUPickAndPack;
        private bool _showWhsForSUPickAndPack;
        private string _lbDefaultWhsForSUPickAndPack;
        private string _defaultWhsForSUPickAndPack;




        /// <summary>
        /// Raised by every property setter. It is null until something subscribes, which is why
        /// each setter uses the null-conditional invoke rather than calling it directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Captions are set before stored values, but the two steps touch disjoint properties, so
        /// their order has no effect on the result. Both finish before the constructor returns, so
        /// a view bound afterwards sees filled values.
        /// </summary>
        public DocumentsSettingsPageViewModel()
        {
            LoadTranslationStrings();
            LoadData();
        }
        /// <summary>
        /// Expression-bodied, so each read of the property builds a new Command. It wraps SaveAll,
        /// which awaits SettingsCommands.SaveAll and does not call this class's Save method.
        /// </summary>
        public ICommand SaveCommand => new Command(SaveAll);
        /// <summary>
        /// Declared async void so it matches the Action that Command takes, which means the caller
        /// cannot await it or observe when the save completes.
        /// </summary>
        private async void SaveAll()
        {
            await SettingsCommands.SaveAll();
        }

        /// <summary>
        /// Like SaveCommand, each read builds a new Command instance.
        /// </summary>
        public ICommand CancelCommand => new Command(Cancel);


        /// <summary>
        /// Exceptions from SettingsCommands.Cancel are caught here because an exception escaping an
        /// async void method has no awaiting caller to receive it and is raised on the
        /// synchronization context.
        /// </summary>
        private async void Cancel()
        {
            try
            {

                await SettingsCommands.Cancel();
            }
            catch (Exception ex)
            {
                // The error is logged with this message and not rethrown, so the command ends
                // quietly and nothing is shown to the user.
                log.Error(ex, "Error during navigation");
            }


        }


        /// <summary>
        /// Each caption is whatever Translator.CurrentTranslator.Translate returns for the quoted
        /// text. The method is private and is called only from the constructor, so a later change
        /// of CurrentTranslator is not reflected on an existing instance.
        /// </summary>
        private void LoadTranslationStrings()
        {
            LbShowWhsForGRPO = Translator.CurrentTranslator.Translate("Show Warehouse on GRPO");
            LbDefaultWhsForGRPO = Translator.CurrentTranslator.Translate("GRPO Warehouse or Bin Location");
            LbShowWhsForGoodsReceipt = Translator.CurrentTranslator.Translate("Show Warehouse on Goods Receipt");
            LbDefaultWhsForGoodsReceipt = Translator.CurrentTranslator.Translate("Goods Receipt Warehouse or BinCode Location");

            // ST captions. The source and destination pairs get separate show and default
            // captions, and the bin-location search string gets its own caption.
            LbShowWhsForSTSource = Translator.CurrentTranslator.Translate("Show Warehouse on ST Source");
            LbDefaultWhsForSTSource = Translator.CurrentTranslator.Translate("ST Warehouse Source");
            LbShowWhsForSTDestination = Translator.CurrentTranslator.Translate("Show Warehouse on ST Destination");
            LbDefaultWhsForSTDestination = Translator.CurrentTranslator.Translate("ST Warehouse Destination");
            LbDefaultToBinCodeForSTRequestSearch = Translator.CurrentTranslator.Translate("ST Request To Bin Location search");
            LbShowWhsForDelivery = Translator.CurrentTranslator.Translate("Show warehouse on delivery");
            LbDefaultWhsForDelivery = Translator.CurrentTranslator.Translate("Delivery Warehouse");
            LbShowWhsForGoodsIssue = Translator.CurrentTranslator.Translate("Show warehouse on Goods Issue");
            LbDefaultWhsForGoodsIssue = Translator.CurrentTranslator.Translate("Goods Issue warehouse");
            LbShowWhsForProductionReceipt = Translator.CurrentTranslator.Translate("Show warehouse on production receipt");
            LbDefaultWhsForProductionReceipt = Translator.CurrentTranslator.Translate("Production receipt warehouse");

            // Pick and Pack gets only a default caption, matching the missing show flag for that
            // group.
            LbDefaultWhsForPickAndPack = Translator.CurrentTranslator.Translate("Pick and Pack warehouse");
            LbShowWhsForSUPickAndPack = Translator.CurrentTranslator.Translate("Show warehouse on HU Pick and Pack");
            LbDefaultWhsForSUPickAndPack = Translator.CurrentTranslator.Translate("HU Pick and Pack warehouse");
        }
        /// <summary>
        /// Writes every setting back in two passes: first all eighteen keys are removed, then all
        /// eighteen are set again from the backing fields. Flags go through bool.ToString, so for
        /// example ShowWhsForDelivery = true is stored under ShowWarehousesForDelivery as "True".
        /// String defaults are passed unchanged, whatever the view or LoadData last put in them.
        /// </summary>
        public void Save()
        {
            // Each key in this list must match its counterpart in the set block below and in
            // LoadData character for character, including its existing spelling. A key changed in
            // only one place would be saved under one name and read back under another.
            SettingsManager.RemoveConfigAppSettingsValue("ShowWarehousesForGRPO");
            SettingsManager.RemoveConfigAppSettingsValue("DefualtWhsForGRPO");
            SettingsManager.RemoveConfigAppSettingsValue("ShowWarehousesForGoodsReceipt");
            SettingsManager.RemoveConfigAppSettingsValue("DefaultWhsForGoodsReceipt");
            SettingsManager.RemoveConfigAppSettingsValue("DefualtWhsForST");
            SettingsManager.RemoveConfigAppSettingsValue("ShowWarehousesForST");
            SettingsManager.RemoveConfigAppSettingsValue("DefualtWhsForSTDestination");
            SettingsManager.RemoveConfigAppSettingsValue("ShowWarehousesForSTDestination");
            SettingsManager.RemoveConfigAppSettingsValue("DefaulToBinCodeForSTRequestSearch");
            SettingsManager.RemoveConfigAppSettingsValue("DefualtWhsForDelivery");
            SettingsManager.RemoveConfigAppSettingsValue("ShowWarehousesForDelivery");
            SettingsManager.RemoveConfigAppSettingsValue("DefualtWhsForGoodsIssue");
            SettingsManager.RemoveConfigAppSettingsValue("ShowWarehousesForGoodsIssue");
            SettingsManager.RemoveConfigAppSettingsValue("ShowWarehousesForProductionReceipt");
            SettingsManager.RemoveConfigAppSettingsValue("DefaultWhsForProductionReceipt");

            // The Pick and Pack keys are removed with the others so that the remove list and the
            // set list cover the same eighteen keys.
            SettingsManager.RemoveConfigAppSettingsValue("DefaultWhsForPickAndPack");
            SettingsManager.RemoveConfigAppSettingsValue("ShowWarehousesForSUPickAndPack");
            SettingsManager.RemoveConfigAppSettingsValue("DefaultWhsForSUPickAndPack");

            // The stored flag text is "True" or "False", which LoadData reads back with
            // GetConfigAppSettingsBoolValue.
            SettingsManager.SetConfigAppSettingsValue("ShowWarehousesForGRPO", _showWhsForGRPO.ToString());
            SettingsManager.SetConfigAppSettingsValue("DefualtWhsForGRPO", _defaultWhsForGRPO);
            SettingsManager.SetConfigAppSettingsValue("ShowWarehousesForGoodsReceipt", _showWhsForGoodsReceipt.ToString());
            SettingsManager.SetConfigAppSettingsValue("DefaultWhsForGoodsReceipt", _defaultWhsForGoodsReceipt);
            // The ST source values are stored under keys with no Source suffix. This is what
            // separates them from the destination keys that follow.
            SettingsManager.SetConfigAppSettingsValue("DefualtWhsForST", _defaultWhsForSTSource);
            SettingsManager.SetConfigAppSettingsValue("ShowWarehousesForST", _showWhsForSTSource.ToString());


            SettingsManager.SetConfigAppSettingsValue("DefualtWhsForSTDestination", _defaultWhsForSTDestination);
            // The bin-location search default is stored as plain text with no show flag beside it.
            SettingsManager.SetConfigAppSettingsValue("DefaulToBinCodeForSTRequestSearch", _defaultToBinCodeForSTRequestSearch);
            SettingsManager.SetConfigAppSettingsValue("ShowWarehousesForSTDestination", _showWhsForSTDestination.ToString());
            SettingsManager.SetConfigAppSettingsValue("DefualtWhsForDelivery", _defaultWhsForDelivery);
            SettingsManager.SetConfigAppSettingsValue("ShowWarehousesForDelivery", _showWhsForDelivery.ToString());
            SettingsManager.SetConfigAppSettingsValue("DefualtWhsForGoodsIssue", _defaultWhsForGoodsIssue);
            SettingsManager.SetConfigAppSettingsValue("ShowWarehousesForGoodsIssue", _showWhsForGoodsIssue.ToString());
            SettingsManager.SetConfigAppSettingsValue("ShowWarehousesForProductionReceipt", _showWhsForProductionReceipt.ToString());
            SettingsManager.SetConfigAppSettingsValue("DefaultWhsForProductionReceipt", _defaultWhsForProductionReceipt);

            // The final three keys mirror the last three removals, which keeps the two passes the
            // same length.
            SettingsManager.SetConfigAppSettingsValue("DefaultWhsForPickAndPack", _defaultWhsForPickAndPack);
            SettingsManager.SetConfigAppSettingsValue("ShowWarehousesForSUPickAndPack", _showWhsForSUPickAndPack.ToString());
            SettingsManager.SetConfigAppSettingsValue("DefaultWhsForSUPickAndPack", _defaultWhsForSUPickAndPack);
        }

        /// <summary>
        /// Reads the same eighteen keys and assigns them through the properties, so each assignment
        /// raises PropertyChanged and a bound view refreshes if this is called again after binding.
        /// A missing key yields whatever GetConfigAppSettingsValue or GetConfigAppSettingsBoolValue
        /// return for it.
        /// </summary>
        public void LoadData()
        {
            ShowWhsForGRPO = SettingsManager.GetConfigAppSettingsBoolValue("ShowWarehousesForGRPO");
            DefaultWhsForGRPO = SettingsManager.GetConfigAppSettingsValue("DefualtWhsForGRPO");
            ShowWhsForGoodsReceipt = SettingsManager.GetConfigAppSettingsBoolValue("ShowWarehousesForGoodsReceipt");
            DefaultWhsForGoodsReceipt = SettingsManager.GetConfigAppSettingsValue("DefaultWhsForGoodsReceipt");
            // The ST source default is read from the suffix-less key that Save writes it to.
            DefaultWhsForSTSource = SettingsManager.GetConfigAppSettingsValue("DefualtWhsForST");
            ShowWhsForSTSource = SettingsManager.GetConfigAppSettingsBoolValue("ShowWarehousesForST");

            DefaultWhsForSTDestination = SettingsManager.GetConfigAppSettingsValue("DefualtWhsForSTDestination");
            ShowWhsForSTDestination = SettingsManager.GetConfigAppSettingsBoolValue("ShowWarehousesForSTDestination");
            // The bin-location search default is read as a string, like the warehouse defaults.
            DefaultToBinCodeForSTRequestSearch = SettingsManager.GetConfigAppSettingsValue("DefaulToBinCodeForSTRequestSearch");
            DefaultWhsForDelivery = SettingsManager.GetConfigAppSettingsValue("DefualtWhsForDelivery");
            ShowWhsForDelivery = SettingsManager.GetConfigAppSettingsBoolValue("ShowWarehousesForDelivery");
            DefaultWhsForGoodsIssue = SettingsManager.GetConfigAppSettingsValue("DefualtWhsForGoodsIssue");
            ShowWhsForGoodsIssue = SettingsManager.GetConfigAppSettingsBoolValue("ShowWarehousesForGoodsIssue");
            ShowWhsForProductionReceipt = SettingsManager.GetConfigAppSettingsBoolValue("ShowWarehousesForProductionReceipt");
            DefaultWhsForProductionReceipt = SettingsManager.GetConfigAppSettingsValue("DefaultWhsForProductionReceipt");

            // Pick and Pack loads only its default, because it has no stored show flag.
            DefaultWhsForPickAndPack = SettingsManager.GetConfigAppSettingsValue("DefaultWhsForPickAndPack");
            ShowWhsForSUPickAndPack = SettingsManager.GetConfigAppSettingsBoolValue("ShowWarehousesForSUPickAndPack");
            DefaultWhsForSUPickAndPack = SettingsManager.GetConfigAppSettingsValue("DefaultWhsForSUPickAndPack");
        }

        /// <summary>
        /// Caption for the GRPO show flag. Within this class, this and the other Lb properties are
        /// assigned only by LoadTranslationStrings.
        /// </summary>
        public string LbShowWhsForGRPO
        {
            get { return _lbShowWhsForGRPO; }
            set
            {
                _lbShowWhsForGRPO = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbShowWhsForGRPO)));
            }
        }

        /// <summary>
        /// Bound to the view. A new value reaches storage only when Save runs, because the setter
        /// only stores the field and notifies.
        /// </summary>
        public bool ShowWhsForGRPO
        {
            get { return _showWhsForGRPO; }
            set
            {
                _showWhsForGRPO = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowWhsForGRPO)));
            }
        }

        public string LbDefaultWhsForGRPO
        {
            get { return _lbDefaultWhsForGRPO; }
            set
            {
                _lbDefaultWhsForGRPO = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDefaultWhsForGRPO)));
            }
        }

        /// <summary>
        /// Captioned as a warehouse or bin location. Nothing here validates it, so whatever text
        /// the view sets is saved as it is.
        /// </summary>
        public string DefaultWhsForGRPO
        {
            get { return _defaultWhsForGRPO; }
            set
            {
                _defaultWhsForGRPO = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultWhsForGRPO)));
            }
        }

        public string LbShowWhsForGoodsReceipt
        {
            get { return _lbShowWhsForGoodsReceipt; }
            set
            {
                _lbShowWhsForGoodsReceipt = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbShowWhsForGoodsReceipt)));
            }
        }

        public bool ShowWhsForGoodsReceipt
        {
            get { return _showWhsForGoodsReceipt; }
            set
            {
                _showWhsForGoodsReceipt = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowWhsForGoodsReceipt)));
            }
        }

        public string LbDefaultWhsForGoodsReceipt
        {
            get { return _lbDefaultWhsForGoodsReceipt; }
            set
            {
                _lbDefaultWhsForGoodsReceipt = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDefaultWhsForGoodsReceipt)));
            }
        }

        /// <summary>
        /// Same pattern as the GRPO default: Save stores it unchecked under
        /// DefaultWhsForGoodsReceipt.
        /// </summary>
        public string DefaultWhsForGoodsReceipt
        {
            get { return _defaultWhsForGoodsReceipt; }
            set
            {
                _defaultWhsForGoodsReceipt = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultWhsForGoodsReceipt)));
            }
        }



        public string LbShowWhsForSTSource
        {
            get { return _lbShowWhsForSTSource; }
            set
            {
                _lbShowWhsForSTSource = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbShowWhsForSTSource)));
            }
        }

        /// <summary>
        /// Saved under ShowWarehousesForST, the suffix-less key that marks the source side.
        /// </summary>
        public bool ShowWhsForSTSource
        {
            get { return _showWhsForSTSource; }
            set
            {
                _showWhsForSTSource = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowWhsForSTSource)));
            }
        }

        public string LbDefaultWhsForSTSource
        {
            get { return _lbDefaultWhsForSTSource; }
            set
            {
                _lbDefaultWhsForSTSource = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDefaultWhsForSTSource)));
            }
        }

        /// <summary>
        /// Saved under DefualtWhsForST, which LoadData also reads, so the two key strings must stay
        /// identical.
        /// </summary>
        public string DefaultWhsForSTSource
        {
            get { return _defaultWhsForSTSource; }
            set
            {
                _defaultWhsForSTSource = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultWhsForSTSource)));
            }
        }

        public string LbShowWhsForSTDestination
        {
            get { return _lbShowWhsForSTDestination; }
            set
            {
                _lbShowWhsForSTDestination = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbShowWhsForSTDestination)));
            }
        }

        /// <summary>
        /// The destination flag has its own key, so the source and destination flags can differ.
        /// </summary>
        public bool ShowWhsForSTDestination
        {
            get { return _showWhsForSTDestination; }
            set
            {
                _showWhsForSTDestination = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowWhsForSTDestination)));
            }
        }

        public string LbDefaultWhsForSTDestination
        {
            get { return _lbDefaultWhsForSTDestination; }
            set
            {
                _lbDefaultWhsForSTDestination = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDefaultWhsForSTDestination)));
            }
        }

        public string DefaultWhsForSTDestination
        {
            get { return _defaultWhsForSTDestination; }
            set
            {
                _defaultWhsForSTDestination = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultWhsForSTDestination)));
            }
        }

        public string LbDefaultToBinCodeForSTRequestSearch
        {
            get { return _lbDefaultToBinCodeForSTRequestSearch; }
            set
            {
                _lbDefaultToBinCodeForSTRequestSearch = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDefaultToBinCodeForSTRequestSearch)));
            }
        }

        /// <summary>
        /// Has no show flag of its own; it is loaded and saved independently of the ST destination
        /// flag.
        /// </summary>
        public string DefaultToBinCodeForSTRequestSearch
        {
            get { return _defaultToBinCodeForSTRequestSearch; }
            set
            {
                _defaultToBinCodeForSTRequestSearch = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultToBinCodeForSTRequestSearch)));
            }
        }
        public string LbShowWhsForDelivery
        {
            get { return _lbShowWhsForDelivery; }
            set
            {
                _lbShowWhsForDelivery = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbShowWhsForDelivery)));
            }
        }

        /// <summary>
        /// The Delivery flag is stored as "True" or "False" under ShowWarehousesForDelivery.
        /// </summary>
        public bool ShowWhsForDelivery
        {
            get { return _showWhsForDelivery; }
            set
            {
                _showWhsForDelivery = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowWhsForDelivery)));
            }
        }

        public string LbDefaultWhsForDelivery
        {
            get { return _lbDefaultWhsForDelivery; }
            set
            {
                _lbDefaultWhsForDelivery = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDefaultWhsForDelivery)));
            }
        }

        /// <summary>
        /// Saved under DefualtWhsForDelivery, the key LoadData reads, so any rename must change
        /// both places.
        /// </summary>
        public string DefaultWhsForDelivery
        {
            get { return _defaultWhsForDelivery; }
            set
            {
                _defaultWhsForDelivery = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultWhsForDelivery)));
            }
        }
        public string LbShowWhsForGoodsIssue
        {
            get { return _lbShowWhsForGoodsIssue; }
            set
            {
                _lbShowWhsForGoodsIssue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbShowWhsForGoodsIssue)));
            }
        }

        /// <summary>
        /// The Goods Issue flag follows the same store-and-notify pattern as the other flags.
        /// </summary>
        public bool ShowWhsForGoodsIssue
        {
            get { return _showWhsForGoodsIssue; }
            set
            {
                _showWhsForGoodsIssue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowWhsForGoodsIssue)));
            }
        }

        public string LbDefaultWhsForGoodsIssue
        {
            get { return _lbDefaultWhsForGoodsIssue; }
            set
            {
                _lbDefaultWhsForGoodsIssue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDefaultWhsForGoodsIssue)));
            }
        }

        public string DefaultWhsForGoodsIssue
        {
            get { return _defaultWhsForGoodsIssue; }
            set
            {
                _defaultWhsForGoodsIssue = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultWhsForGoodsIssue)));
            }
        }
        public string LbShowWhsForProductionReceipt
        {
            get { return _lbShowWhsForProductionReceipt; }
            set
            {
                _lbShowWhsForProductionReceipt = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbShowWhsForProductionReceipt)));
            }
        }

        /// <summary>
        /// The Production Receipt flag is saved under ShowWarehousesForProductionReceipt.
        /// </summary>
        public bool ShowWhsForProductionReceipt
        {
            get { return _showWhsForProductionReceipt; }
            set
            {
                _showWhsForProductionReceipt = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowWhsForProductionReceipt)));
            }
        }
        public string LbDefaultWhsForProductionReceipt
        {
            get { return _lbDefaultWhsForProductionReceipt; }
            set
            {
                _lbDefaultWhsForProductionReceipt = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDefaultWhsForProductionReceipt)));
            }
        }

        public string DefaultWhsForProductionReceipt
        {
            get { return _defaultWhsForProductionReceipt; }
            set
            {
                _defaultWhsForProductionReceipt = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultWhsForProductionReceipt)));
            }
        }

        public string LbDefaultWhsForPickAndPack
        {
            get { return _lbDefaultWhsForPickAndPack; }
            set
            {
                _lbDefaultWhsForPickAndPack = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDefaultWhsForPickAndPack)));
            }
        }
        /// <summary>
        /// This is the only default with no matching show flag apart from the ST bin-location
        /// search.
        /// </summary>
        public string DefaultWhsForPickAndPack
        {
            get { return _defaultWhsForPickAndPack; }
            set
            {
                _defaultWhsForPickAndPack = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultWhsForPickAndPack)));
            }
        }


        public string LbShowWhsForSUPickAndPack
        {
            get { return _lbShowWhsForSUPickAndPack; }
            set
            {
                _lbShowWhsForSUPickAndPack = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbShowWhsForSUPickAndPack)));
            }
        }

        /// <summary>
        /// The SU Pick and Pack flag is separate from the plain Pick and Pack group, which has no
        /// flag.
        /// </summary>
        public bool ShowWhsForSUPickAndPack
        {
            get { return _showWhsForSUPickAndPack; }
            set
            {
                _showWhsForSUPickAndPack = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowWhsForSUPickAndPack)));
            }
        }

        public string LbDefaultWhsForSUPickAndPack
        {
            get { return _lbDefaultWhsForSUPickAndPack; }
            set
            {
                _lbDefaultWhsForSUPickAndPack = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDefaultWhsForSUPickAndPack)));
            }
        }

        /// <summary>
        /// This is the last of the eighteen saved values and is stored under
        /// DefaultWhsForSUPickAndPack.
        /// </summary>
        public string DefaultWhsForSUPickAndPack
        {
            get { return _defaultWhsForSUPickAndPack; }
            set
            {
                _defaultWhsForSUPickAndPack = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultWhsForSUPickAndPack)));
            }
        }

    }
}
