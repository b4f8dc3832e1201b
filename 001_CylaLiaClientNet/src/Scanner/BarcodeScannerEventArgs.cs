using System;

namespace CylaLia.Client.Net.Scanner
{
    /// <summary>
    /// One read of the scanner. ScannerData starts with the scanned text only; the workflow adds
    /// the transaction and form before sending it to the server.
    /// </summary>
    public class BarcodeScannerEventArgs : EventArgs
    {
        public BarcodeScannerEventArgs(char[] data)
        {
            Data = new string(data);
            ScannerData = new ScannerData { Data = Data };
        }

        public string Data { get; }

        public ScannerData ScannerData { get; }
    }
}
