/*
 * Names additional identifiers for a custom barcode decoder, from Quantity through ErrorMessage,
 * numbered from zero.
 */
namespace CylaLia.Client.Net.Models.Barcoder.Enums
{
    public enum CustomDecoderAdditionalIdentifiersEnum
    {
        Quantity,
        QuantityCatchWeight,
        MnfSerial,
        LotNumber,
        BatchAttribute1,
        BatchAttribute2,
        FilterMultipleResultsBy,
        ErrorMessage,
    }
}
