/*
 * The ticket's totals line and one VAT rate's summary, as ticket objects. The total holds amounts,
 * counts and quantity, but prints only quantity and amount, as one bold two-column line. The tax
 * info has no override of GetPrintLines. It prints through a caller-supplied format string
 * instead, so the caller decides the wording and order.
 */
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using System.Collections.Generic;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.PosTicket
{
    public class PosTicketTotal : PosTicketObject
    {
        public PosTicketTotal() : base(TicketObjectTypes.TotalSalesLine, "TotalSalesLine")
        {
        }

        public decimal TotalAmount { get; set; }
        public decimal TotalQty { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal TotalVatAmount { get; set; }
        public decimal TotalSaleAmount { get; set; }
        public decimal TotalRefundAmount { get; set; }
        public int DiscountCount { get; set; }
        public decimal ReturnAmount { get; set; }
        public int ReturnCount { get; set; }
        public bool UseVat { get; set; }

        public override IEnumerable<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            // Singular only for exactly 1: 1.0 counts as 1, but 0 and 0.5 use the plural key.
            var items = receiptInfo.Translate(TotalQty == 1 ? "Item_LowerCase" : "Items_LowerCase");
            return new List<PrintLineBase>
            {
                PrintLineBase.FormatTwoColumns($"{receiptInfo.Translate("Total")} {TotalQty:0.###} {items}", $"{receiptInfo.CurrencyShortName} {TotalAmount:0.00}", FontType.Bold)
            };
        }
    }

    /// <summary>
    /// VAT of one rate on the ticket.
    /// </summary>
    public class PosTicketTaxInfo : PosTicketObject
    {
        public PosTicketTaxInfo() : base(TicketObjectTypes.TaxInfo, "TaxInfo")
        {
        }

        public int TaxId { get; set; }
        public decimal TaxRate { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal InclusiveAmount { get; set; }
        public decimal ExclusiveAmount { get; set; }

        /// <summary>
        /// Not an override: takes a format with {0} rate, {1} amount excluding VAT, {2} VAT. A 21
        /// rate gives "21.00%".
        /// </summary>
        public IEnumerable<PrintLineBase> GetPrintLines(string format)
        {
            return new List<PrintLineBase>
            {
                new PrintLineText { Center = new PrintObject { Text = string.Format(format, $"{TaxRate:0.00}%", ExclusiveAmount.ToString("0.00"), TaxAmount.ToString("0.00")) } }
            };
        }
    }
}
