/*
 * Turnover row stored in SQLite: one auto-numbered entry per event, tied to a POS ticket, shift
 * and user, carrying amount, payment, discount and refund totals. The per-VAT breakdown is kept in
 * one serialized string column. SetVatOverview writes that column and GetVatOverview reads it
 * back, both through the Alvono.Base serialization extensions.
 */
using System;
using System.Collections.Generic;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class TurnoverEntry
    {
        /// <summary>
        /// The parameterless constructor lets the SQLite mapper create rows when reading.
        /// </summary>
        public TurnoverEntry() { }

        /// <summary>
        /// Sets only the identity fields; every amount starts at zero and every flag at false until
        /// set.
        /// </summary>
        public TurnoverEntry(
            TurnoverEntryTypes turnoverEntryType,
            Guid posTicketGuid,
            int shiftId,
            int userId,
            DateTime created) : this()
        {
            this.TurnoverEntryType = turnoverEntryType;
            this.PosTicketGuid = posTicketGuid;
            this.ShiftId = shiftId;
            this.UserId = userId;
            this.Created = created;
        }

        [PrimaryKey, AutoIncrement]
        public int TurnoverEntryId { get; set; }

        public Guid PosTicketGuid { get; set; }

        public int ShiftId { get; set; }

        public int UserId { get; set; }

        public DateTime Created { get; set; }

        public TurnoverEntryTypes TurnoverEntryType { get; set; }

        public decimal Amount { get; set; }

        public decimal SaleAmount { get; set; }

        public decimal RefundAmount { get; set; }

        public decimal VatAmount { get; set; }

        public decimal CashPayment { get; set; }

        public decimal EftPayment { get; set; }

        public decimal OtherPayment { get; set; }

        public decimal Discount { get; set; }

        public bool IsRefund { get; set; }

        public int ReturnCount { get; set; }

        public decimal ReturnAmount { get; set; }

        public int DiscountCount { get; set; }

        public decimal InvoicePaymentAmount { get; set; }

        public bool IsInvoicePayment { get; set; }

        public string SerializedVatOverview { get; set; }

        /// <summary>
        /// Null, empty or whitespace text yields a new empty list instead of null, so callers can
        /// always enumerate the result.
        /// </summary>
        public IList<PosTicketBalanceReportVat> GetVatOverview()
        {
            if (string.IsNullOrWhiteSpace(this.SerializedVatOverview))
                return new List<PosTicketBalanceReportVat>();

            return this.SerializedVatOverview.Deserialize<List<PosTicketBalanceReportVat>>();
        }

        /// <summary>
        /// A null overview stores null, which GetVatOverview later returns as an empty list.
        /// </summary>
        public void SetVatOverview(IList<PosTicketBalanceReportVat> vatOverview)
        {
            this.SerializedVatOverview = vatOverview == null
                ? null
                : vatOverview.Serialize();
        }

        public override string ToString()
        {
            return this.TurnoverEntryType.ToString();
        }
    }
}
