/*
 * Backs the scanner settings page with bindable pairs of a translated label and a value. The
 * constructor loads the labels first and then the current values from SettingsManager. Save writes
 * the values back to the app settings and copies prefix, suffix and group separator into the
 * shared ServerConnectionHeaders instance. Because of that copy, values sent with server requests
 * change without reloading settings. The Save and Cancel commands hand off to SettingsCommands,
 * which this class does not call back into directly. IntentAction is always set to a fixed value
 * on load and is not written by Save.
 */
using System.ComponentModel;
using System.Windows.Input;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Translations;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.ViewModels;

class ScannerSettingsPageViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Each setting has an Lb-prefixed label field holding translated text and a value field;
    /// prefix, suffix and separator are stored as int values.
    /// </summary>
    private string _lbScannerDesktopPrefix;
    private int _ScannerDesktopPrefix;

    private string _lbScannerDesktopSuffix;
    private int _ScannerDesktopSuffix;

    private string _lbScannerDesktopGroupSeparator;
    private int _ScannerDesktopGroupSeparator;

    private string _lbEnableScannerLog;
    private bool _enableScannerLog;

    private string _lbDisableAsciiMapping;
    private bool _disableAsciiMapping;

    private string _lbIntentAction;
    private string _intentAction;

    private string _lbIntentDataString;
    private string _intentDataString;

    private string _lbDoNotCreateDataWedgeProfile;
    private bool _doNotCreateDataWedgeProfile;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Labels are loaded before values; both are plain property sets that raise PropertyChanged.
    /// </summary>
    public ScannerSettingsPageViewModel()
    {
        LoadTranslationStrings();
        LoadData();
    }

    /// <summary>
    /// Each read builds a new Command; the async void handler means failures in SettingsCommands
    /// are not returned to the caller.
    /// </summary>
    public ICommand SaveCommand => new Command(SaveAll);

    private async void SaveAll()
    {
        await SettingsCommands.SaveAll();
    }

    public ICommand CancelCommand => new Command(Cancel);

    private async void Cancel()
    {
        await SettingsCommands.Cancel();
    }

    /// <summary>
    /// Each label is looked up by its English text in the current translator, so changing a key
    /// string here changes which translation is shown.
    /// </summary>
    private void LoadTranslationStrings()
    {
        LbScannerDesktopPrefix = Translator.CurrentTranslator.Translate("Scanner Prefix");
        LbScannerDesktopSuffix = Translator.CurrentTranslator.Translate("Scanner Suffix");
        LbScannerDesktopGroupSeparator = Translator.CurrentTranslator.Translate("Scanner Group Separator");
        LbEnableScannerLog = Translator.CurrentTranslator.Translate("Enable scanner log");
        LbIntentAction = Translator.CurrentTranslator.Translate("Intent action");
        LbDisableAsciiMapping = Translator.CurrentTranslator.Translate("Disable ASCII mapping (restart required)");
        LbIntentDataString = Translator.CurrentTranslator.Translate("Intent data string");
        LbDoNotCreateDataWedgeProfile = Translator.CurrentTranslator.Translate("Do not create DataWedgeProfile");
    }

    /// <summary>
    /// Public, so the page can re-read stored values, e.g. to discard edits; prefix, suffix and
    /// separator come from dedicated getters, the rest by key name.
    /// </summary>
    public void LoadData()
    {
        ScannerDesktopPrefix = SettingsManager.GetScannerPrefix();
        ScannerDesktopSuffix = SettingsManager.GetScannerSuffix();
        ScannerDesktopGroupSeparator = SettingsManager.GetScannerGroupSeparator();
        EnableScannerLog = SettingsManager.GetConfigAppSettingsBoolValue("EnableScannerLog");
        DisableAsciiMapping = SettingsManager.GetConfigAppSettingsBoolValue("DisableAsciiMapping");
        // Not read from settings: every load resets it to this fixed string, whatever was shown
        // before.
        IntentAction = "barcodescanner.RECVR";
        IntentDataString = SettingsManager.GetConfigAppSettingsValue("IntentDataString");
        DoNotCreateDataWedgeProfile = SettingsManager.GetConfigAppSettingsBoolValue("DoNotCreateDataWedgeProfile");
    }

    /// <summary>
    /// Key names used here, including ScannerSufix, are what gets stored, so the getters used by
    /// LoadData must read the same keys for a saved value to come back.
    /// </summary>
    public void Save()
    {
        // Removes each key before setting it, for all values except DoNotCreateDataWedgeProfile,
        // which is only set.
        SettingsManager.RemoveConfigAppSettingsValue("ScannerPrefix");
        SettingsManager.RemoveConfigAppSettingsValue("ScannerSufix");
        SettingsManager.RemoveConfigAppSettingsValue("ScannerGroupSeparator");
        SettingsManager.RemoveConfigAppSettingsValue("EnableScannerLog");
        SettingsManager.RemoveConfigAppSettingsValue("DisableAsciiMapping");
        SettingsManager.RemoveConfigAppSettingsValue("IntentDataString");

        // Writes the current bound values; ints and bools go through typed setters and
        // IntentDataString as a string.
        SettingsManager.SetConfigAppSettingsIntValue("ScannerPrefix", ScannerDesktopPrefix);
        SettingsManager.SetConfigAppSettingsIntValue("ScannerSufix", ScannerDesktopSuffix);
        SettingsManager.SetConfigAppSettingsIntValue("ScannerGroupSeparator", ScannerDesktopGroupSeparator);
        SettingsManager.SetConfigAppSettingsBoolValue("EnableScannerLog", EnableScannerLog);
        SettingsManager.SetConfigAppSettingsBoolValue("DisableAsciiMapping", DisableAsciiMapping);
        SettingsManager.SetConfigAppSettingsValue("IntentDataString", IntentDataString);
        SettingsManager.SetConfigAppSettingsBoolValue("DoNotCreateDataWedgeProfile", DoNotCreateDataWedgeProfile);

        // Pushes the three scanner codes into the shared header object so later server requests
        // carry them without a restart.
        ServerConnectionHeaders.Instance.ScannerPrefix = ScannerDesktopPrefix;
        ServerConnectionHeaders.Instance.ScannerSufix = ScannerDesktopSuffix;
        ServerConnectionHeaders.Instance.ScannerGroupSeparator = ScannerDesktopGroupSeparator;
    }

    public string LbScannerDesktopPrefix
    {
        get => _lbScannerDesktopPrefix;
        set
        {
            _lbScannerDesktopPrefix = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbScannerDesktopPrefix)));
        }
    }

    public int ScannerDesktopPrefix
    {
        get => _ScannerDesktopPrefix;
        set
        {
            _ScannerDesktopPrefix = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScannerDesktopPrefix)));
        }
    }

    public string LbScannerDesktopSuffix
    {
        get => _lbScannerDesktopSuffix;
        set
        {
            _lbScannerDesktopSuffix = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbScannerDesktopSuffix)));
        }
    }

    public int ScannerDesktopSuffix
    {
        get => _ScannerDesktopSuffix;
        set
        {
            _ScannerDesktopSuffix = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScannerDesktopSuffix)));
        }
    }

    public string LbScannerDesktopGroupSeparator
    {
        get => _lbScannerDesktopGroupSeparator;
        set
        {
            _lbScannerDesktopGroupSeparator = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbScannerDesktopGroupSeparator)));
        }
    }

    public int ScannerDesktopGroupSeparator
    {
        get => _ScannerDesktopGroupSeparator;
        set
        {
            _ScannerDesktopGroupSeparator = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScannerDesktopGroupSeparator)));
        }
    }

    public string LbEnableScannerLog
    {
        get => _lbEnableScannerLog;
        set
        {
            _lbEnableScannerLog = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbEnableScannerLog)));
        }
    }

    public bool EnableScannerLog
    {
        get => _enableScannerLog;
        set
        {
            _enableScannerLog = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EnableScannerLog)));
        }
    }

    public string LbDisableAsciiMapping
    {
        get => _lbDisableAsciiMapping;
        set
        {
            _lbDisableAsciiMapping = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDisableAsciiMapping)));
        }
    }

    public bool DisableAsciiMapping
    {
        get => _disableAsciiMapping;
        set
        {
            _disableAsciiMapping = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisableAsciiMapping)));
        }
    }

    public string LbIntentAction
    {
        get => _lbIntentAction;
        set
        {
            _lbIntentAction = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbIntentAction)));
        }
    }

    /// <summary>
    /// Shown on the page but never persisted by Save.
    /// </summary>
    public string IntentAction
    {
        get => _intentAction;
        set
        {
            _intentAction = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IntentAction)));
        }
    }

    public string LbIntentDataString
    {
        get => _lbIntentDataString;
        set
        {
            _lbIntentDataString = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbIntentDataString)));
        }
    }

    public string IntentDataString
    {
        get => _intentDataString;
        set
        {
            _intentDataString = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IntentDataString)));
        }
    }

    public string LbDoNotCreateDataWedgeProfile
    {
        get => _lbDoNotCreateDataWedgeProfile;
        set
        {
            _lbDoNotCreateDataWedgeProfile = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LbDoNotCreateDataWedgeProfile)));
        }
    }

    public bool DoNotCreateDataWedgeProfile
    {
        get => _doNotCreateDataWedgeProfile;
        set
        {
            _doNotCreateDataWedgeProfile = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DoNotCreateDataWedgeProfile)));
        }
    }
}
