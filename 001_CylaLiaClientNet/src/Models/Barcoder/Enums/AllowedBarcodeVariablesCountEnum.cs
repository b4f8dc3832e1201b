/*
 * Limits a barcode rule's variable count to Single or Many.
 */
namespace CylaLia.Client.Net.Models.Barcoder.Enums
{
    public enum AllowedBarcodeVariablesCountEnum
    {
        Single,
        Many,
    }
}
