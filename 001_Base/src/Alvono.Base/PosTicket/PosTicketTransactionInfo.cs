/*
 * References from a ticket to another transaction, plus the marker of a transaction entered after
 * being done offline. PosTicketTransactionInfo carries the other transaction's identity: ticket
 * number, device, location and dates. PosTicketRefundInfo and PosTicketMergeInfo fix its object
 * type. The refund and offline objects each add their own receipt lines; the merge info prints
 * nothing of its own.
 */
using System;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using System.Collections.Generic;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// Reference to another transaction (the refunded or a merged one).
    /// </summary>
    public class PosTicketTransactionInfo : PosTicketObject
    {
        /// <summary>
        /// The type and name come from the subclass, so one set of fields serves both refund and
        /// merge references.
        /// </summary>
        public PosTicketTransactionInfo(TicketObjectTypes objectType, string objectName) : base(objectType, objectName)
        {
        }

        public Guid Guid { get; set; }
        public int TicketNumber { get; set; }
        public int UserId { get; set; }
        public int LocationId { get; set; }
        public long LocationNumber { get; set; }
        public int DeviceId { get; set; }
        public long DeviceNumber { get; set; }
        public DateTime TransactionDate { get; set; }
        public DateTime TransactionDateUtc { get; set; }
    }

    public class PosTicketRefundInfo : PosTicketTransactionInfo
    {
        public PosTicketRefundInfo() : base(TicketObjectTypes.RefundInfo, "RefundInfo")
        {
        }

        public bool Offline { get; set; }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            return new List<PrintLineBase>
            {
                PrintLineText.CreateLeftRight(receiptInfo.Translate("RefundTicket"), $"{LocationNumber}/{DeviceNumber:D3} {TicketNumber:D6}"),
                PrintLineText.CreateLeftRight(receiptInfo.Translate("Date"), $"{TransactionDate:dd/MM/yyyy HH:mm}"),
                new PrintLineEmpty(1)
            };
        }
    }

    public class PosTicketMergeInfo : PosTicketTransactionInfo
    {
        public PosTicketMergeInfo() : base(TicketObjectTypes.MergeInfo, "MergeInfo")
        {
        }
    }

    public class PosTicketOfflineTransaction : PosTicketObject
    {
        public PosTicketOfflineTransaction() : base(TicketObjectTypes.OfflineTransaction, "OfflineTransaction")
        {
        }

        public int Id { get; set; }
        public DateTime Created { get; set; }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            // Prints when the offline transaction was created. Its Id is kept on the object but
            // not printed.
            return new List<PrintLineBase> { PrintLineText.CreateLeftRight(receiptInfo.Translate("OfflineTransaction"), $"{Created:dd/MM/yyyy HH:mm}") };
        }
    }
}
