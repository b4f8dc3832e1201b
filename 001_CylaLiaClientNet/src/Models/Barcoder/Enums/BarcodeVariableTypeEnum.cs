/*
 * Classifies barcode variables as Input, InternalVariable or Output; Input is zero.
 */
namespace CylaLia.Client.Net.Models.Barcoder.Enums
{
    public enum BarcodeVariableTypeEnum
    {
        Input,
        InternalVariable,
        Output,
    }
}
