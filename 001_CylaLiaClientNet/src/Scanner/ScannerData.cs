namespace CylaLia.Client.Net.Scanner
{
    /// <summary>
    /// Sent to the server as JSON inside ScannerPlaceholder: the scanned text and the WMS
    /// transaction and form it was scanned on, which choose the barcode decoder.
    /// </summary>
    public class ScannerData
    {
        public string Data { get; set; }

        /// <summary>
        /// The TransactionWMS value as a number.
        /// </summary>
        public int WMSTransaction { get; set; }

        /// <summary>
        /// "[workflow][step]", as CurrentFormData.WMSFormId builds it.
        /// </summary>
        public string WMSFormId { get; set; }
    }
}
