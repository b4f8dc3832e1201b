/*
 * Pairs a decoder header with an assignment code in one holder.
 */
namespace CylaLia.Client.Net.Models.Barcoder
{
    public class CurrentDecoderPlaceholder
    {
        public BarcodeDecoderHeader Decoder { get; set; }
        public string AssignmentCode { get; set; }
    }
}
