/*
 * Enumerates transaction kinds, each tagged with a System.ComponentModel DescriptionAttribute that
 * holds a readable label. The labels can only be read by reflection on the enum field, because
 * ToString on an enum value returns the member name, for example GRPO rather than "Goods Receipt
 * PO". Members get implicit values in declaration order starting at zero, so GRPO is 0,
 * InventoryTransfer is 1 and Packaging is 35, for 36 members in all. Inserting a member anywhere
 * but the end shifts every later value, which matters wherever these numbers are stored or
 * exchanged.
 */
using System.ComponentModel;

namespace CylaLia.Client.Net.Models.Enums
{
    public enum TransactionWMS
    {
        [Description("Goods Receipt PO")]
        GRPO,
        /// <summary>
        /// The label here differs from the member name, so matching by label and matching by name
        /// give different results.
        /// </summary>
        [Description("Stock Transfer")]
        InventoryTransfer,
        [Description("Goods Issue")]
        GoodsIssue,
        [Description("Delivery")]
        Delivery,
        [Description("Pick and Pack")]
        PickAndPack,
        [Description("PF Pick Order")]
        PFPickOrder,
        [Description("PF Pick Receipt")]
        PFPickReceipt,
        [Description("SAP Receipt from Production")]
        SAPReceiptFromProduction,
        [Description("SAP Issue for Production")]
        SAPIssueForProduction,
        [Description("Stock Counting")]
        StockCounting,
        [Description("Dispatch Control")]
        DispatchControl,
        [Description("Inventory Transfer Request")]
        InventoryTransferRequest,
        [Description("Inventory Transfer Request From Mor")]
        InventoryTransferRequestFromMor,
        [Description("Batch Or Serial Info Details")]
        BatchOrSerialInfoDetails,
        [Description("Return")]
        Return,
        [Description("Return PO")]
        ReturnPO,
        [Description("Draft")]
        Draft,
        [Description("Goods Receipt")]
        GoodsReceipt,
        /// <summary>
        /// Empty is 18, not zero; a default-initialized value of this enum is GRPO.
        /// </summary>
        [Description("Empty")]
        Empty,
        [Description("SUInfo")]
        SUInfo,
        [Description("Warehouse Info")]
        WarehouseInfo,
        [Description("Batch Serial Info")]
        BatchSerialInfo,
        [Description("Item Info")]
        ItemInfo,
        [Description("Serialization Input Document")]
        SerializationInputDoc,
        [Description("Serialization Verification Document")]
        SerializationVerificationDoc,
        [Description("Serialization Receipt Document")]
        SerializationReceiptDoc,
        [Description("SU Operations: New SU")]
        SUNewSU,
        [Description("SU Operations: SU disassembly")]
        SUDisassembly,
        [Description("SU Operations: SU wizard")]
        SUWizard,
        [Description("SU Operations: SU Close")]
        SUClose,
        /// <summary>
        /// The label reads "SU Creation" while the member is SUCreator, so a lookup by label text
        /// must use the exact string.
        /// </summary>
        [Description("SU Operations: SU Creation")]
        SUCreator,
        [Description("SU Operations: SU Pick and Pack")]
        SUPickAndPack,
        [Description("Delivery: SU")]
        DeliverySU,
        [Description("Goods Receipt PO: SU")]
        GRPOSU,
        [Description("Serialization Info")]
        SerializationInfo,
        [Description("Packaging")]
        Packaging
    }
}
