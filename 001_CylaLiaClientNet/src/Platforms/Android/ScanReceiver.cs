/*
 * Receives barcode scan broadcasts and reads the scanned text from an extra, either as a single
 * string or as a string array joined in order. It replaces newlines with spaces and trims the end.
 * On a login or re-login page the text goes to the page's view model LogIn. Otherwise it is sent
 * to subscribers as a ScannerMessage through WeakReferenceMessenger. Logging of the action, every
 * extra and the result happens only when enabled.
 */
using Android.Content;
using Java.Util;
using NLog;
using System.Text;
using CylaLia.Client.Net.Scanner;
using CommunityToolkit.Mvvm.Messaging;
using CylaLia.Client.Net.UI;
using CylaLia.Client.Net.Views;
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Platforms.Android;

[BroadcastReceiver]

public class ScanReceiver : BroadcastReceiver {
    public static DateTime UltimaLetturaBarcode = DateTime.MinValue;
    private static Logger log = LogManager.GetLogger("ScanReceiver");
    private static string DATA_STRING_TAG = "com.motorolasolutions.emdk.datawedge.data_string";
    public static string IntentAction = "barcodescanner.RECVR";
    public static string IntentCategory = "android.intent.category.DEFAULT";
    private bool enableScannerLog;


    /// <summary>
    /// Leaves logging off and uses the current static data key.
    /// </summary>
    public ScanReceiver() {
    }

    public ScanReceiver(bool enableScannerLog, string overrideScannerIntentDataString) {
        this.enableScannerLog = enableScannerLog;
        // The key is static, so an override changes it for every instance, including ones later
        // made with the parameterless constructor.
        if(!string.IsNullOrEmpty(overrideScannerIntentDataString)) { DATA_STRING_TAG = overrideScannerIntentDataString; }
    }

    public override void OnReceive(Context context, Intent intent) {
        var action = intent.Action;
        if(enableScannerLog)
            log.Info("ScanReceiver Intent " + action);
        if(action.Equals(IntentAction)) {

            if(enableScannerLog) {
                var keys = intent.Extras;
                foreach(string key in keys.KeySet()) {
                    var keyValue = keys.Get(key);
                    log.Info("Reading Key: [" + key + "]");
                    log.Info($"        KeyValue [{keyValue}], key type [{keyValue.GetType()}], key class [{keyValue.Class.SimpleName}]");
                }
            }


            string data = intent.GetStringExtra(DATA_STRING_TAG);
            if(string.IsNullOrEmpty(data)) {
                // Falls back to an array under the same key; for example ["12","34"] becomes
                // "1234".
                var keyValue = intent.GetStringArrayExtra(DATA_STRING_TAG);
                if(keyValue != null && keyValue.Any()) {
                    if(enableScannerLog) {
                        log.Info("Read data is string[]");
                    }

                    StringBuilder builder = new StringBuilder();
                    foreach(var x in keyValue) {
                        if(enableScannerLog) {

                            log.Info("Reading data from array: [" + x + "]");

                        }
                        builder.Append(x);
                    }

                    data = builder.ToString();
                }
            }

            if(enableScannerLog) {

                log.Info("ScanReceiver received data: " + data + " using key:" + DATA_STRING_TAG);
            }
            // Data is null only when neither form was present. An empty string passes this check
            // and is routed like any other value.
            if(data == null) {
                log.Error("ScanReceiver received null data");
                return;
            }



            // For example "AB\n" becomes "AB " and then "AB".
            data = data.Replace('\n', ' ');
            data = data.TrimEnd();


            var page = NavigationHelper.GetCurrentPage();
            if(page != null) {

                // Both page types are cast to LoginPageViewModel. The early return keeps the scan
                // from also reaching messenger subscribers.
                if(page is LoginPage || page is ReLoginPage) {

                    ((LoginPageViewModel)page.BindingContext).LogIn(data);

                    return;
                }

            }


            // The text is sent as a char array.
            WeakReferenceMessenger.Default.Send<ScannerMessage>(new ScannerMessage(data!.ToArray<char>()));


        }
    }
}
