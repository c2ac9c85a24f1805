/*
 * Small ticket objects kept next to the sale: manual discounts, promotion triggers, the e-mail
 * address to send the ticket to, form answers, a copy-print request and the table. All but the
 * manual discount derive from PosTicketObject and pass their object type and name to its
 * constructor. Only the table info overrides GetPrintLines and so adds a line to the receipt.
 */
using System.Collections.Generic;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// A manual (line or ticket) discount given on the sale; SaleLineId is empty for a ticket discount.
    /// </summary>
    public class PosTicketManualDiscount
    {
        /// <summary>
        /// Nullable: null marks a discount on the whole ticket rather than on one line.
        /// </summary>
        public int? SaleLineId { get; set; }
        public int BenefitType { get; set; }
        public decimal BenefitAmount { get; set; }
        public string Name { get; set; }
    }

    public class PosTicketPromotionTrigger : PosTicketObject
    {
        /// <summary>
        /// Explicit numbers keep each trigger's value fixed even if members are reordered or added.
        /// </summary>
        public enum PromotionTriggerTypes
        {
            BarcodeScan = 1,
            BarcodePattern = 2,
            ManualAction = 3,
            LoyaltyCard = 4
        }

        public PosTicketPromotionTrigger() : base(TicketObjectTypes.PromotionTrigger, "PromotionTrigger")
        {
        }

        public PromotionTriggerTypes PromotionTriggerType { get; set; }
        public string Value { get; set; }
        public string Input { get; set; }
    }

    public class PosTicketSendAsMailInfo : PosTicketObject
    {
        public PosTicketSendAsMailInfo() : base(TicketObjectTypes.SendAsMailInfo, "SendAsMailInfo")
        {
        }

        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// Answers of a form (field name → value) filled in for the sale or a line.
    /// </summary>
    public class PosTicketFormData : PosTicketObject
    {
        public PosTicketFormData() : base(TicketObjectTypes.FormData, "FormData")
        {
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public class PosTicketPrintCopy : PosTicketObject
    {
        public PosTicketPrintCopy() : base(TicketObjectTypes.PrintCopyTicket, "PrintCopyTicket")
        {
        }

        /// <summary>
        /// Keeps a reference to the ticket being copied; the copy count starts at zero.
        /// </summary>
        public PosTicketPrintCopy(Base.PosTicket originalPosTicket) : this()
        {
            OriginalPosTicket = originalPosTicket;
        }

        public Base.PosTicket OriginalPosTicket { get; set; }
        public int PrintedTicketsCount { get; set; }
    }

    public class PosTicketTableInfo : PosTicketObject
    {
        public PosTicketTableInfo() : base(TicketObjectTypes.TableInfo, "TableInfo")
        {
        }

        public int RoomId { get; set; }
        public string RoomName { get; set; }
        public int TableId { get; set; }
        public string TableName { get; set; }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            // Both names give "Terrace - 4"; only one name gives that name. When both are empty
            // the result is TableName, which may be null or "".
            var table = string.IsNullOrEmpty(RoomName) ? TableName : string.IsNullOrEmpty(TableName) ? RoomName : $"{RoomName} - {TableName}";
            return new List<PrintLineBase> { PrintLineText.CreateLeftRight(receiptInfo.Translate("Table"), table) };
        }
    }
}
