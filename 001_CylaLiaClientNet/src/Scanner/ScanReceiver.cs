using CommunityToolkit.Mvvm.Messaging;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.UI;
using CylaLia.Client.Net.ViewModels;
using CylaLia.Client.Net.Views;
using NLog;

namespace CylaLia.Client.Net.Scanner
{
    /// <summary>
    /// Plain counterpart of the Android scan receiver: the host hands it each barcode read as
    /// text.
    /// </summary>
    public class ScanReceiver
    {
        private static Logger log = LogManager.GetLogger("ScanReceiver");

        /// <summary>
        /// On a login page the scan logs in; every other page gets it as a ScannerMessage.
        /// Newlines become spaces and trailing whitespace is cut, so "123\n" gives "123".
        /// </summary>
        public void OnReceive(string data)
        {
            if (data == null)
            {
                log.Error("ScanReceiver received null data");
                return;
            }
            data = data.Replace('\n', ' ').TrimEnd();
            if (SettingsManager.GetConfigAppSettingsBoolValue("EnableScannerLog"))
            {
                log.Info("ScanReceiver received data: " + data);
            }

            var page = NavigationHelper.GetCurrentPage();
            if (page is LoginPage || page is ReLoginPage)
            {
                _ = ((LoginPageViewModel)page.BindingContext).LogIn(data);
                return;
            }

            WeakReferenceMessenger.Default.Send(new ScannerMessage(data.ToCharArray()));
        }
    }
}
