/*
 * Lists barcode processing rule kinds: Replace, Regexp and SQL; Replace is zero.
 */
namespace CylaLia.Client.Net.Models.Barcoder.Enums
{
    public enum BarcodeRuleTypeEnum
    {
        Replace,
        Regexp,
        SQL,
    }
}
