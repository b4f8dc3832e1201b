using CommunityToolkit.Mvvm.Messaging;

namespace CylaLia.Client.Net.Scanner
{
    /// <summary>
    /// Turns the ScannerMessage that the scan receiver sends for every read into the BarcodeScan
    /// event. One instance is meant to be shared through Locator.
    /// </summary>
    public class BarcodeScanner
    {
        public delegate void BarcodeScanEventHandler(object sender, BarcodeScannerEventArgs e);

        public event BarcodeScanEventHandler BarcodeScan;

        /// <summary>
        /// Every new WorkflowsService calls this, so only the first call registers with the
        /// messenger and later calls change nothing.
        /// </summary>
        public void Initialize()
        {
            if (WeakReferenceMessenger.Default.IsRegistered<ScannerMessage>(this))
            {
                return;
            }
            WeakReferenceMessenger.Default.Register<ScannerMessage>(this, (r, m) =>
            {
                BarcodeScan?.Invoke(this, new BarcodeScannerEventArgs(m.Value));
            });
        }
    }
}
