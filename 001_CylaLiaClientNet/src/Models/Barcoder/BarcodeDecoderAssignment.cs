/*
 * Links a barcode decoder, by its code, to a transaction id stored as a string, together with an
 * order number, form id and condition. Setting WMSTransactionCombo or DecoderHeader copies that
 * object's key into a plain string property: the TransactionId as text, or the header's Code. Both
 * object properties are excluded from JSON, so only the strings are serialized. The copy runs one
 * way only: setting WMSTransaction or BarcodeDecoderCode directly leaves the object properties as
 * they were.
 */
using System.Linq;
using System.Text.Json.Serialization;
namespace CylaLia.Client.Net.Models.Barcoder
{
    public class BarcodeDecoderAssignment
    {
        public string Code { get; set; }
        public int OrderId { get; set; }
        public string WMSTransaction { get; set; }
        public string WMSFormId { get; set; }
        public string Condition { get; set; }
        private WMSTransactionForCombo _WMSTransactionCombo;
        public string BarcodeDecoderCode { get; set; }

        private BarcodeDecoderHeader _decoderHeader;
        public string BarcodeDecoderName { get; set; }
        [JsonIgnore]
        public WMSTransactionForCombo WMSTransactionCombo
        {
            get { return _WMSTransactionCombo; }
            set
            {
                _WMSTransactionCombo = value;
                // A null combo clears the id. For example, the All entry with TransactionId -1
                // gives "-1".
                WMSTransaction = value != null ? value.TransactionId.ToString() : null;
            }
        }
        [JsonIgnore]
        public BarcodeDecoderHeader DecoderHeader
        {
            get { return _decoderHeader; }
            set
            {
                _decoderHeader = value;
                // A null header sets BarcodeDecoderCode to null.
                BarcodeDecoderCode = value?.Code;
            }
        }
        public BarcodeDecoderAssignment()
        {
            // Defaults to the shared list's entry with id -1, so a new assignment starts with
            // WMSTransaction "-1". If no such entry exists, FirstOrDefault yields null and
            // WMSTransaction stays null.
            WMSTransactionCombo = WMSTransactionManager.GetTransactionsCollection().Where(x => x.TransactionId == -1).FirstOrDefault();
        }

    }
}
