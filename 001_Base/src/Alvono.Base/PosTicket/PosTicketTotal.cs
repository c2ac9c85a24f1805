using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;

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
    }
}
