/*
 * Backs the general settings screen. On construction it resolves navigation and message services
 * from the Splat locator, fills the translated captions and copies stored application settings
 * into bindable properties. It then fetches the printer and weight scale pick lists on a separate
 * thread, and only when a server connection with a token is registered. Every property setter
 * raises PropertyChanged so bound views refresh. Save checks the server address before writing the
 * edited values back through SettingsManager, while the Save and Cancel commands hand off to
 * SettingsCommands and two further commands push informational and connection test pages.
 */
using CylaLia.Client.Net.Dialogs;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Printers;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Tools;
using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.Views;
using CylaLia.Client.Net.Views.Settings;
using CylaLia.Client.Net.WeightScale;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using NLog;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;


namespace CylaLia.Client.Net.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand: each bindable property is a private field plus a
    /// public property whose setter raises the event with its own name.
    /// </summary>
    internal class GeneralSettingsPageViewModel : INotifyPropertyChanged
    {
        // definition properties
        private string _lbServerAddress;
        /// <summary>
        /// Most options use a pair of fields: the lb-prefixed string holds the translated caption
        /// shown next to the control, and the other holds the value that LoadData fills and Save
        /// writes back.
        /// </summary>
        private string _ServerAddress;
        private string _lbCompanyName;
        private string _CompanyName;
        private string _lbPrinterName;
        private string _PrinterName;
        private string _lbScale;
        private bool _scaleEnabled;
        private string _Scale;
        private string _lbShowButtonBorder;
        private bool _ShowButtonBorder;
        private string _lbUseGlobalSettings;
        private bool _UseGlobalSettings;
        private string _lbFullScreen;
        private bool _FullScreen;
        private string _lbFullScreenForLoginPanel;
        private bool _disableSoftwareKeyboard;
        private string _lbDisableSoftwareKeyboard;
        private bool _FullScreenForLoginPanel;
        private string _lbSave;
        private string _lbCancel;
        private string _lbEnableTelemetry;
        private bool _enableTelemetry;
        /// <summary>
        /// Decided in CheckIfTelemetrySettingsAvailable; it is false whenever the server connection
        /// has no token or no telemetry endpoint address is configured.
        /// </summary>
        private bool _telemetryEditEnabled;
        private string _lbEnableLargeMenuIcons;
        private bool _enableLargeMenuIcons;
        private string _lbEnableAutoFocusOnQtyField;
        private bool _enableAutoFocusOnQtyField;
        private string _lbDisableFormattingOnQtyField;
        private bool _disableFormattingOnQtyField;
        private bool _biggerQtyField;
        private string _lbBiggerQtyField;
        private string _lbEnableLargeTransactionLabel;
        private bool _enableLargeTransactionLabel;

        private bool _infoVisible;
        private string _serverInfoTitle;
        private string _serverInfoText;
        /// <summary>
        /// The pick list sources are replaced as whole collections by the loader thread rather than
        /// edited in place, so bindings learn of new lists through the WeightList and PrinterList
        /// notifications.
        /// </summary>
        private ObservableCollection<WeightObject> _weightList;
        private WeightObject _selectedWeight;
        private string _lbWeightPickerText;
        private ObservableCollection<PrinterObject> _printerList;
        private string _lbPrinterPickerText;
        private PrinterObject _selectedPrinter;

        // event for changing property
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Resolved once in the constructor; the two page-opening commands resolve their own local
        /// INavigation instead of using this property.
        /// </summary>
        private INavigation Navigation { get; set; }
        private IMessage MessageDialog { get; set; }
        /// <summary>
        /// Used only by the printer and scale loaders to record the exceptions they catch and
        /// swallow.
        /// </summary>
        private static NLog.Logger log = NLog.LogManager.GetLogger("GeneralSettingsPageViewModel");

        /// <summary>
        /// Services are resolved first, then captions, then LoadData, which starts the list loader
        /// and returns without waiting for it, so construction does not block on the network calls.
        /// </summary>
        public GeneralSettingsPageViewModel()
        {
            Navigation = Locator.Current.GetService<INavigation>();
            // MessageDialog is needed only by Save, to report an invalid server address.
            MessageDialog = Locator.Current.GetService<IMessage>();
            LoadTranslationStrings();
            LoadData();
        }

        /// <summary>
        /// Resolves each caption through the current translator, passing the English caption text.
        /// LbEnableTelemetry is not set here because its wording depends on server configuration
        /// and is chosen in CheckIfTelemetrySettingsAvailable, and LbPrinterPickerText is left
        /// unset.
        /// </summary>
        private void LoadTranslationStrings()
        {
            LbServerAddress = Translator.CurrentTranslator.Translate("CT Server address");
            LbCompanyName = Translator.CurrentTranslator.Translate("Company Name");
            LbPrinterName = Translator.CurrentTranslator.Translate("Printer name");
            LbScale = Translator.CurrentTranslator.Translate("Scale");
            LbShowButtonBorder = Translator.CurrentTranslator.Translate("Show buttons focus");
            LbUseGlobalSettings = Translator.CurrentTranslator.Translate("Use global settings");
            LbFullScreen = Translator.CurrentTranslator.Translate("Full screen");
            LbFullScreenForLoginPanel = Translator.CurrentTranslator.Translate("Full screen for login panel");
            LbDisableSoftwareKeyboard = Translator.CurrentTranslator.Translate("Disable software keyboard");
            LbEnableLargeMenuIcons = Translator.CurrentTranslator.Translate("Large menu icons");
            LbEnableLargeTransactionLabel = Translator.CurrentTranslator.Translate("Large transaction label");
            LbEnableAutoFocusOnQtyField = Translator.CurrentTranslator.Translate("Auto focus on quantity field");
            LbDisableFormattingOnQtyField = Translator.CurrentTranslator.Translate("Disable formatting on quantity field");            
            LbBiggerQtyField = Translator.CurrentTranslator.Translate("Bigger quantity field");           
            LbSave = Translator.CurrentTranslator.Translate("Save");
            LbCancel = Translator.CurrentTranslator.Translate("Cancel");
            LbWeightPickerText = string.Empty;
        }

        /// <summary>
        /// This property and all those below follow one pattern: the setter stores the value and
        /// raises PropertyChanged even when the new value equals the old one, so any assignment
        /// notifies bindings.
        /// </summary>
        public string LbServerAddress
        {
            get
            {
                return _lbServerAddress;
            }
            set
            {
                _lbServerAddress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbServerAddress)));
            }
        }

        /// <summary>
        /// LoadData puts a default template here when the stored value is empty, and Save writes it
        /// back only after SettingsManager.IsServerAddressValid accepts it.
        /// </summary>
        public string ServerAddress
        {
            get
            {
                return _ServerAddress;
            }
            set
            {
                _ServerAddress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ServerAddress)));
            }
        }
        public string LbCompanyName
        {
            get
            {
                return _lbCompanyName;
            }
            set
            {
                _lbCompanyName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbCompanyName)));
            }
        }

        /// <summary>
        /// Filled from CompanyManager in LoadData and only displayed; Save does not write it back.
        /// </summary>
        public string CompanyName
        {
            get
            {
                return _CompanyName;
            }
            set
            {
                _CompanyName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CompanyName)));
            }
        }

        public string LbPrinterName
        {
            get
            {
                return _lbPrinterName;
            }
            set
            {
                _lbPrinterName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbPrinterName)));
            }
        }

        public string PrinterName
        {
            get
            {
                return _PrinterName;
            }
            set
            {
                _PrinterName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PrinterName)));
            }
        }

        public string LbScale
        {
            get
            {
                return _lbScale;
            }
            set
            {
                _lbScale = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbScale)));
            }
        }

        /// <summary>
        /// Gates two things: whether LoadScaleList fetches devices at all, and whether Save stores
        /// the selected scale. LoadScaleList reads it on the loader thread, after LoadData has set
        /// it.
        /// </summary>
        public bool ScaleEnabled
        {
            get
            {
                return _scaleEnabled;
            }
            set
            {
                _scaleEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScaleEnabled)));
            }
        }

        public string Scale
        {
            get
            {
                return _Scale;
            }
            set
            {
                _Scale = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Scale)));
            }
        }

        public string LbShowButtonBorder
        {
            get
            {
                return _lbShowButtonBorder;
            }
            set
            {
                _lbShowButtonBorder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbShowButtonBorder)));
            }
        }

        /// <summary>
        /// Stored under the settings key "ShowButtonsBorder", which differs from the property name,
        /// in both LoadData and Save.
        /// </summary>
        public bool ShowButtonBorder
        {
            get
            {
                return _ShowButtonBorder;
            }
            set
            {
                _ShowButtonBorder = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowButtonBorder)));
            }
        }

        public string LbUseGlobalSettings
        {
            get
            {
                return _lbUseGlobalSettings;
            }
            set
            {
                _lbUseGlobalSettings = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbUseGlobalSettings)));
            }
        }

        public bool UseGlobalSettings
        {
            get
            {
                return _UseGlobalSettings;
            }
            set
            {
                _UseGlobalSettings = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UseGlobalSettings)));
            }
        }

        public string LbFullScreen
        {
            get
            {
                return _lbFullScreen;
            }
            set
            {
                _lbFullScreen = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbFullScreen)));
            }
        }

        public bool FullScreen
        {
            get
            {
                return _FullScreen;
            }
            set
            {
                _FullScreen = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FullScreen)));
            }
        }

        public string LbFullScreenForLoginPanel
        {
            get
            {
                return _lbFullScreenForLoginPanel;
            }
            set
            {
                _lbFullScreenForLoginPanel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbFullScreenForLoginPanel)));
            }
        }

        public bool DisableSoftwareKeyboard
        {
            get
            {
                return _disableSoftwareKeyboard;
            }
            set
            {
                _disableSoftwareKeyboard = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisableSoftwareKeyboard)));
            }
        }

        public string LbDisableSoftwareKeyboard
        {
            get
            {
                return _lbDisableSoftwareKeyboard;
            }
            set
            {
                _lbDisableSoftwareKeyboard = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDisableSoftwareKeyboard)));
            }
        }

        public bool FullScreenForLoginPanel
        {
            get
            {
                return _FullScreenForLoginPanel;
            }
            set
            {
                _FullScreenForLoginPanel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FullScreenForLoginPanel)));
            }
        }

        public string LbSave
        {
            get
            {
                return _lbSave;
            }
            set
            {
                _lbSave = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbSave)));
            }
        }

        public string LbCancel
        {
            get
            {
                return _lbCancel;
            }
            set
            {
                _lbCancel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbCancel)));
            }
        }

        public string LbEnableTelemetry
        {
            get
            {
                return _lbEnableTelemetry;
            }
            set
            {
                _lbEnableTelemetry = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbEnableTelemetry)));
            }
        }

        /// <summary>
        /// Save writes this value whatever TelemetryEditEnabled says; that flag only reflects
        /// whether the server side is configured.
        /// </summary>
        public bool EnableTelemetry
        {
            get
            {
                return _enableTelemetry;
            }
            set
            {
                _enableTelemetry = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EnableTelemetry)));
            }
        }

        public bool TelemetryEditEnabled
        {
            get
            {
                return _telemetryEditEnabled;
            }
            set
            {
                _telemetryEditEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TelemetryEditEnabled)));
            }
        }

        public string LbEnableLargeMenuIcons
        {
            get
            {
                return _lbEnableLargeMenuIcons;
            }
            set
            {
                _lbEnableLargeMenuIcons = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbEnableLargeMenuIcons)));
            }
        }
        public bool EnableLargeMenuIcons
        {
            get
            {
                return _enableLargeMenuIcons;
            }
            set
            {
                _enableLargeMenuIcons = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EnableLargeMenuIcons)));
            }
        }

        public string LbEnableAutoFocusOnQtyField
        {
            get
            {
                return _lbEnableAutoFocusOnQtyField;
            }
            set
            {
                _lbEnableAutoFocusOnQtyField = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbEnableAutoFocusOnQtyField)));
            }
        }
        public bool EnableAutoFocusOnQtyField
        {
            get
            {
                return _enableAutoFocusOnQtyField;
            }
            set
            {
                _enableAutoFocusOnQtyField = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EnableAutoFocusOnQtyField)));
            }
        }

        public string LbDisableFormattingOnQtyField
        {
            get
            {
                return _lbDisableFormattingOnQtyField;
            }
            set
            {
                _lbDisableFormattingOnQtyField = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDisableFormattingOnQtyField)));
            }
        }
        public bool DisableFormattingOnQtyField
        {
            get
            {
                return _disableFormattingOnQtyField;
            }
            set
            {
                _disableFormattingOnQtyField = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisableFormattingOnQtyField)));
            }
        }

        public bool BiggerQtyField
        {
            get
            {
                return _biggerQtyField;
            }
            set
            {
                _biggerQtyField = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BiggerQtyField)));
            }
        }

        public string LbBiggerQtyField
        {
            get
            {
                return _lbBiggerQtyField;
            }
            set
            {
                _lbBiggerQtyField = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbBiggerQtyField)));
            }
        }

        public string LbEnableLargeTransactionLabel
        {
            get
            {
                return _lbEnableLargeTransactionLabel;
            }
            set
            {
                _lbEnableLargeTransactionLabel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbEnableLargeTransactionLabel)));
            }
        }
        public bool EnableLargeTransactionLabel
        {
            get
            {
                return _enableLargeTransactionLabel;
            }
            set
            {
                _enableLargeTransactionLabel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EnableLargeTransactionLabel)));
            }
        }

        public bool InfoVisible
        {
            get
            {
                return _infoVisible;
            }
            set
            {
                _infoVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InfoVisible)));
            }
        }

        public string ServerInfoTitle
        {
            get
            {
                return _serverInfoTitle;
            }
            set
            {
                _serverInfoTitle = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ServerInfoTitle)));
            }
        }

        public string ServerInfoText
        {
            get
            {
                return _serverInfoText;
            }
            set
            {
                _serverInfoText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ServerInfoText)));
            }
        }

        /// <summary>
        /// Stays null until LoadScaleList succeeds, so it remains null when there is no token or
        /// the scale option is off.
        /// </summary>
        public ObservableCollection<WeightObject> WeightList
        {
            get
            {
                return _weightList;
            }
            set
            {
                _weightList = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WeightList)));
            }
        }
        /// <summary>
        /// Set by LoadScaleList from the stored scale id or by the picker; Save stores it only when
        /// ScaleEnabled is true.
        /// </summary>
        public WeightObject SelectedWeight
        {
            get
            {
                return _selectedWeight;
            }
            set
            {
                _selectedWeight = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedWeight)));
            }
        }

        public string LbWeightPickerText
        {
            get
            {
                return _lbWeightPickerText;
            }
            set
            {
                _lbWeightPickerText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbWeightPickerText)));
            }
        }
        /// <summary>
        /// Null when no token is available or loading threw before assignment, empty when the
        /// server answers with a non-OK status, and otherwise built from the server's id-to-name
        /// dictionary.
        /// </summary>
        public ObservableCollection<PrinterObject> PrinterList
        {
            get
            {
                return _printerList;
            }
            set
            {
                _printerList = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PrinterList)));
            }
        }
        public string LbPrinterPickerText
        {
            get
            {
                return _lbPrinterPickerText;
            }
            set
            {
                _lbPrinterPickerText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbPrinterPickerText)));
            }
        }
        /// <summary>
        /// Its PrinterId, not its display name, is what Save stores under the PrinterName settings
        /// key.
        /// </summary>
        public PrinterObject SelectedPrinter
        {
            get
            {
                return _selectedPrinter;
            }
            set
            {
                _selectedPrinter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedPrinter)));
            }
        }

        /// <summary>
        /// Each read builds a new Command wrapping SaveAll; the handler is async void, so whoever
        /// invokes the command does not wait for the save to finish.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new Command(SaveAll);
            }
        }
        /// <summary>
        /// Hands saving to the shared SettingsCommands helper rather than calling this class's Save
        /// directly.
        /// </summary>
        private async void SaveAll()
        {
            await SettingsCommands.SaveAll();
        }

        public ICommand CancelCommand
        {
            get
            {
                return new Command(Cancel);
            }
        }
        private async void Cancel()
        {
            await SettingsCommands.Cancel();
        }

        public ICommand WMSInfoCommand
        {
            get
            {
                return new Command(ShowWMSInfo);
            }
        }
        /// <summary>
        /// Resolves INavigation into a local that hides the Navigation property, then runs the page
        /// push through MainThread, so the push is made on the UI thread whichever thread runs the
        /// handler.
        /// </summary>
        private async void ShowWMSInfo()
        {
            INavigation Navigation;
            Navigation = Locator.Current.GetService<INavigation>();
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                Navigation.PushAsync(new WMSInfoPage());
            });
        }

        public ICommand OpenConnectionTestCommand
        {
            get
            {
                return new Command(OpenConnectionTest);
            }
        }
        /// <summary>
        /// Same pattern as ShowWMSInfo, pushing the connection test page instead.
        /// </summary>
        private async void OpenConnectionTest()
        {
            INavigation Navigation;
            Navigation = Locator.Current.GetService<INavigation>();
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                Navigation.PushAsync(new ConnectionTestPage());
            });
        }

        /// <summary>
        /// Public, so callers can reload the page state; each call rereads every stored value and
        /// starts a new loader thread.
        /// </summary>
        public void LoadData()
        {
            ServerAddress = SettingsManager.GetConfigAppSettingsValue("serverAddress");
            CompanyName = CompanyManager.Manager.CompanyName;           
            ScaleEnabled = SettingsManager.GetConfigAppSettingsBoolValue("scale");
            ShowButtonBorder = SettingsManager.GetConfigAppSettingsBoolValue("ShowButtonsBorder");
            UseGlobalSettings = SettingsManager.GetConfigAppSettingsBoolValue("UseGlobalSettings");
            FullScreen = SettingsManager.GetConfigAppSettingsBoolValue("FullScreen");
            FullScreenForLoginPanel = SettingsManager.GetConfigAppSettingsBoolValue("FullScreenForLoginPanel");
            DisableSoftwareKeyboard = SettingsManager.GetConfigAppSettingsBoolValue("DisableSoftwareKeyboard");
            EnableTelemetry = SettingsManager.GetConfigAppSettingsBoolValue("EnableTelemetry");
            EnableLargeMenuIcons = SettingsManager.GetConfigAppSettingsBoolValue("EnableLargeMenuIcons");
            EnableLargeTransactionLabel = SettingsManager.GetConfigAppSettingsBoolValue("EnableLargeTransactionLabel");
            EnableAutoFocusOnQtyField = SettingsManager.GetConfigAppSettingsBoolValue("EnableAutoFocusOnQtyField");
            DisableFormattingOnQtyField = SettingsManager.GetConfigAppSettingsBoolValue("DisableFormattingOnQtyField");
            BiggerQtyField = SettingsManager.GetConfigAppSettingsBoolValue("BiggerQtyField");
            // Only the displayed value changes here; nothing is stored until Save validates and
            // writes the address.
            if (string.IsNullOrEmpty(ServerAddress))
            {
                ServerAddress = "http://:31002"; 
            }          
            // Runs synchronously before the thread starts, so the telemetry caption and edit flag
            // are final when LoadData returns.
            CheckIfTelemetrySettingsAvailable();
            // The printer and scale lists need server round trips, so they load on a plain Thread,
            // one after the other with printers first. Their results reach the view only through
            // the property notifications raised by the list and selection setters.
            Thread loadListsThread = new Thread(() =>
            {
                LoadAllDataPrinterName();
                LoadScaleList();
            });
            loadListsThread.Start();
        }

        /// <summary>
        /// Starts permissive and lets either of two independent checks switch editing off. Example:
        /// a registered connection with a token but a WMSSettings whose
        /// OpenTelemetryEndpointAddress is empty gives false and the "(not configured on server)"
        /// caption.
        /// </summary>
        private void CheckIfTelemetrySettingsAvailable()
        {
            TelemetryEditEnabled = true;
            ServerConnection scon = Locator.Current.GetService<ServerConnection>();            
            // A missing ServerConnection service and an empty token count the same: no
            // authenticated server session.
            if (scon == null || string.IsNullOrEmpty(scon.GetToken()))
            {
                TelemetryEditEnabled = false;
            }
           
            WMSSettings wms = Locator.Current.GetService<WMSSettings>();            
            if (wms == null || string.IsNullOrEmpty(wms.OpenTelemetryEndpointAddress))
            {
                TelemetryEditEnabled = false;
            }
            if (TelemetryEditEnabled)
            {
                LbEnableTelemetry = Translator.CurrentTranslator.Translate("Enable telemetry");
            }
            else
            {
                LbEnableTelemetry = Translator.CurrentTranslator.Translate("Enable telemetry (not configured on server)");
            }
        }

        /// <summary>
        /// Runs on the loader thread. Without a connection or token it returns at once and leaves
        /// PrinterList untouched; otherwise it asks the server for all printer names and restores
        /// the saved selection.
        /// </summary>
        private void LoadAllDataPrinterName()
        {
            Dictionary<string, string> listPrinter = new Dictionary<string, string>();
            List<KeyValuePair<string, string>> listEntityKeyParam = new List<KeyValuePair<string, string>>();
            ServerConnection scon = Locator.Current.GetService<ServerConnection>();
            
            if (scon == null || string.IsNullOrEmpty(scon.GetToken()))
            {
                return;
            }

            try
            {
                var connRes = scon.Get("api/Printer/getallprintername");
                if (connRes.StatusCode == HttpStatusCode.OK)
                {
                    // The body must be a flat JSON object whose values are all strings; any other
                    // shape makes the deserializer throw, which the catch below logs.
                    listPrinter = JsonSerializer.Deserialize<Dictionary<string, string>>(connRes.ResponseContent);
                    PrinterList = PreparingDataForCmbPrinter(listPrinter);
                }
                else
                {
                    // A non-OK status gives an empty list rather than null, so the selection
                    // lookup below can still run over it.
                    PrinterList = new ObservableCollection<PrinterObject>();
                }

                var selectedPrinterName = SettingsManager.GetConfigAppSettingsValue("PrinterName");
                if (!string.IsNullOrEmpty(selectedPrinterName))
                {
                    // Matches the saved id ignoring case: a stored "lbl01" selects the entry keyed
                    // "LBL01", and no match leaves SelectedPrinter null.
                    SelectedPrinter = PrinterList.Where(x => x.PrinterId.Equals(selectedPrinterName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // Network, deserialisation and lookup failures are only logged, and the page keeps
                // whatever list values were already set.
                log.Error(ex, "Error loading printer list");
            }
        }

        /// <summary>
        /// When the address fails validation it shows the error text that IsServerAddressValid
        /// returns through its out parameter, writes nothing and returns false. Otherwise it writes
        /// every option and returns true.
        /// </summary>
        public async Task<bool> Save()
        {
            string addrError = string.Empty;
            if (!SettingsManager.IsServerAddressValid(ServerAddress, out addrError))
            {
                await MessageDialog.ShowMessageWindow("Error", addrError, "OK");
                return false;
            }
            
            SettingsManager.SetConfigAppSettingsValue("serverAddress", ServerAddress);

            // Booleans go through bool.ToString, so they are stored as "True" or "False".
            SettingsManager.SetConfigAppSettingsValue("scale", ScaleEnabled.ToString());
            SettingsManager.SetConfigAppSettingsValue("ShowButtonsBorder", ShowButtonBorder.ToString());
            SettingsManager.SetConfigAppSettingsValue("UseGlobalSettings", UseGlobalSettings.ToString());
            SettingsManager.SetConfigAppSettingsValue("FullScreen", FullScreen.ToString());
            SettingsManager.SetConfigAppSettingsValue("FullScreenForLoginPanel", FullScreenForLoginPanel.ToString());
            SettingsManager.SetConfigAppSettingsValue("EnableTelemetry", EnableTelemetry.ToString());
            SettingsManager.SetConfigAppSettingsValue("DisableSoftwareKeyboard", DisableSoftwareKeyboard.ToString());
            SettingsManager.SetConfigAppSettingsValue("EnableLargeMenuIcons", EnableLargeMenuIcons.ToString());
            SettingsManager.SetConfigAppSettingsValue("EnableLargeTransactionLabel", EnableLargeTransactionLabel.ToString());
            SettingsManager.SetConfigAppSettingsValue("EnableAutoFocusOnQtyField", EnableAutoFocusOnQtyField.ToString());
            SettingsManager.SetConfigAppSettingsValue("DisableFormattingOnQtyField", DisableFormattingOnQtyField.ToString());
            SettingsManager.SetConfigAppSettingsValue("BiggerQtyField", BiggerQtyField.ToString());            
            // The three timeout keys are reset to the same fixed value on every save, replacing
            // whatever was stored before.
            SettingsManager.SetConfigAppSettingsValue("TimeoutGet", "60000");
            SettingsManager.SetConfigAppSettingsValue("TimeoutPut", "60000");
            SettingsManager.SetConfigAppSettingsValue("TimeoutPost", "60000");
            // The scale id and name go to WeightScaleSettings rather than to app settings keys,
            // and only when scales are enabled and one is picked; turning the scale off leaves the
            // last stored id in place.
            if (ScaleEnabled && SelectedWeight != null)
            {
                WeightScaleSettings.Manager.SetWeightScaleID(SelectedWeight.WeightId, SelectedWeight.WeightName);
            }

            // Written only when a list was loaded and a printer chosen, so saving without server
            // access keeps the previously stored printer.
            if (PrinterList != null && PrinterList.Count > 0 && SelectedPrinter != null)
            {
                SettingsManager.SetConfigAppSettingsValue("PrinterName", SelectedPrinter.PrinterId);
            }

            return true;
        }

        /// <summary>
        /// Runs on the loader thread after the printer list. It needs a token and ScaleEnabled true
        /// at the moment it runs; without either, WeightList stays unset.
        /// </summary>
        private void LoadScaleList()
        {
            List<KeyValuePair<string, string>> listEntityKeyParam = new List<KeyValuePair<string, string>>();
            ServerConnection scon = Locator.Current.GetService<ServerConnection>();
            if (scon == null || string.IsNullOrEmpty(scon.GetToken()))
            {
                return;
            }

            if (!ScaleEnabled)
            {
                return;
            }
            try
            {
                // Refreshes both scale managers before reading the device list and the stored
                // scale id from them.
                WeightScaleSettings.Manager.RefreshManager();
                WeightScaleManager.Manager.RefreshManager();
                WeightList = PreparingDataForCmbWeightScale();
                // An empty device list ends loading with nothing selected; the empty collection is
                // still assigned for the picker.
                if (WeightList == null || WeightList.Count == 0)
                {
                    return;
                }
                // Without a stored id the list is shown with no selection.
                var selectedWeightID = WeightScaleSettings.Manager.WeightScaleId;
                if (string.IsNullOrEmpty(selectedWeightID))
                {
                    return;
                }

                if (ScaleEnabled)
                {
                    // Case-insensitive id match; when nothing matches, SelectedWeight becomes
                    // null.
                    SelectedWeight = WeightList.Where(x => x.WeightId.Equals(selectedWeightID, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Error loading scales list");
            }
        }

        /// <summary>
        /// Copies each device reported by the weight scale service into a WeightObject, keeping the
        /// service's order; no devices yields an empty collection.
        /// </summary>
        private ObservableCollection<WeightObject> PreparingDataForCmbWeightScale()
        {
            ObservableCollection<WeightObject> listWeightObjects = new ObservableCollection<WeightObject>();
            
            foreach (var WeightDef in WeightScaleManager.Manager.WeightScaleService.GetDevices())
            {
                listWeightObjects.Add(new WeightObject() { WeightId = WeightDef.ID, WeightName = WeightDef.Name });
            }
            return listWeightObjects;
        }

        /// <summary>
        /// Turns the server's id-to-name dictionary into picker entries, skipping the entry keyed
        /// "0"; for example, {"0":"A","7":"B"} yields a single entry with id "7" and name "B".
        /// </summary>
        private ObservableCollection<PrinterObject> PreparingDataForCmbPrinter(Dictionary<string, string> listPrinter)
        {
            ObservableCollection<PrinterObject> listPrinterObjects = new ObservableCollection<PrinterObject>();
            foreach (var printerItem in listPrinter)
            {
                if (!printerItem.Key.Equals("0", StringComparison.InvariantCultureIgnoreCase))
                {
                    listPrinterObjects.Add(new PrinterObject() { PrinterId = printerItem.Key, PrinterName = printerItem.Value });
                }
            }
            return listPrinterObjects;
        }
    }
}
