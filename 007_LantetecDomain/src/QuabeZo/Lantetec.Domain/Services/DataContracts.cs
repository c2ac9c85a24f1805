/*
 * Plain data holders for a point-of-sale fiscal transaction: a header naming the shop, terminal,
 * cash register and administration, and a payload of sales and return totals with up to four VAT
 * rate and amount pairs, a ticket number and a date.
 */
using Serilog;

namespace Lantetec.Domain.Services
{
    public class Srv4PosTransactionHeader
    {
        public int TransactionHeaderType { get; set; }
        public int? ShopId { get; set; }
        public int? PosId { get; set; }
        public string TerminalId { get; set; }
        public string CashRegisterId { get; set; }
        public int AdministrationId { get; set; }
    }

    public class Srv4PosJsonData
    {
        public decimal salesAmount { get; set; }
        public decimal returnAmount { get; set; }
        public decimal vatRate1 { get; set; }
        public decimal vatAmount1 { get; set; }
        /// <summary>
        /// Only the first VAT pair must hold a value; pairs two to four are nullable, so unused
        /// slots can stay empty.
        /// </summary>
        public decimal? vatRate2 { get; set; }
        public decimal? vatAmount2 { get; set; }
        public decimal? vatRate3 { get; set; }
        public decimal? vatAmount3 { get; set; }
        public decimal? vatRate4 { get; set; }
        public decimal? vatAmount4 { get; set; }
        public int ticketNumber { get; set; }
        public System.DateTime date { get; set; }
    }
}
