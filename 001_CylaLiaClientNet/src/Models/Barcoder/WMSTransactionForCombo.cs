/*
 * Builds the list of WMS transaction choices. Each WMSTransactionForCombo pairs an integer
 * TransactionId with display text. WMSTransactionManager creates one shared ObservableCollection
 * of these on the first request and hands that same instance to every later caller. The list opens
 * with an All entry of id -1, followed by one entry per listed TransactionWMS member, whose id is
 * the member's integer value and whose text comes from EnumUtils.GetDescription. Entries compare
 * and hash by TransactionId alone, so a lookup or selection matches by id even across different
 * instances; BarcodeDecoderAssignment relies on this when it picks id -1 as its default.
 */
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.Tools;
using System;
using System.Collections.ObjectModel;

namespace CylaLia.Client.Net.Models.Barcoder
{
    public class WMSTransactionForCombo
    {
        public int TransactionId { get; set; }
        public string TransactionDescription { get; set; }

        /// <summary>
        /// Null text becomes an empty string, so a combo showing the item never gets null from
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            return TransactionDescription ?? "";
        }
        /// <summary>
        /// The description is ignored: two entries with id 5 and different text are equal. Null or
        /// any other type gives false.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is WMSTransactionForCombo combo &&
                   TransactionId == combo.TransactionId;
        }

        /// <summary>
        /// Hashes only TransactionId, matching Equals, so sets and dictionaries treat entries with
        /// the same id as one key.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(TransactionId);
        }
    }
    public static class WMSTransactionManager
    {
        /// <summary>
        /// Null until the first GetTransactionsCollection call, then the one cached list shared by
        /// every caller. An item any caller adds or removes is therefore seen by all of them and
        /// raises CollectionChanged to every subscriber.
        /// </summary>
        private static ObservableCollection<WMSTransactionForCombo> transactionsCollection;
        public static ObservableCollection<WMSTransactionForCombo> GetTransactionsCollection()
        {
            // Builds only when nothing is cached yet. Later calls go straight to the return and
            // never rebuild, so each description is read once, on the first call.
            if (transactionsCollection == null)
            {
                transactionsCollection = new ObservableCollection<WMSTransactionForCombo>();
                // Added first so it heads the list. Its id -1 is the default
                // BarcodeDecoderAssignment searches for, and the assignment's WMSTransactionCombo
                // setter turns it into the string "-1".
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = -1,
                    TransactionDescription = "All"

                });
                // From here on, each entry casts a TransactionWMS member to int for its id and
                // asks EnumUtils for that same member's description, so each entry's id and text
                // come from one member.
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.GRPO,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.GRPO)

                });
                // The order of these Add calls is the order the choices appear in the list, so a
                // new entry belongs where it should be shown.
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.GoodsReceipt,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.GoodsReceipt)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.Return,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.Return)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.ReturnPO,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.ReturnPO)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.InventoryTransfer,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.InventoryTransfer)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.GoodsIssue,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.GoodsIssue)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.Delivery,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.Delivery)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.PickAndPack,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.PickAndPack)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.PFPickOrder,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.PFPickOrder)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.PFPickReceipt,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.PFPickReceipt)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.SAPReceiptFromProduction,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.SAPReceiptFromProduction)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.SAPIssueForProduction,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.SAPIssueForProduction)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.DispatchControl,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.DispatchControl)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.InventoryTransferRequest,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.InventoryTransferRequest)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.InventoryTransferRequestFromMor,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.InventoryTransferRequestFromMor)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.StockCounting,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.StockCounting)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.SUInfo,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.SUInfo)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.WarehouseInfo,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.WarehouseInfo)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.BatchSerialInfo,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.BatchSerialInfo)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.ItemInfo,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.ItemInfo)

                });
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.SUNewSU,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.SUNewSU)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.SUDisassembly,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.SUDisassembly)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.SUWizard,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.SUWizard)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.SUClose,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.SUClose)

                });

                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.SUCreator,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.SUCreator)

                });
                // Last entry. A TransactionWMS member not added in this sequence is not offered as
                // a choice and cannot be found here by id.
                transactionsCollection.Add(new WMSTransactionForCombo
                {
                    TransactionId = (int)TransactionWMS.SUPickAndPack,
                    TransactionDescription = CylaLia.Client.Net.Tools.EnumUtils<TransactionWMS>.GetDescription(TransactionWMS.SUPickAndPack)

                });
            }
            // Returns the cached collection itself, not a copy.
            return transactionsCollection;
        }
    }
}
