using Alvono.Base.PosTicket.Enums;
using System;

namespace QuabeZo.Shared.Models
{
    public class MobileTransactionJournalDto
    {
        public long TicketNumber { get; set; }

        /// <summary>
        /// Plain DateTime with no Kind rule in this DTO; agree with the sender whether it is local
        /// or UTC.
        /// </summary>
        public DateTime TransactionDate { get; set; }

        public TicketTypeEnum TicketType { get; set; }

        /// <summary>
        /// Pos from where this transaction originated from
        /// </summary>
        public string DeviceName { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Guid of transaction open/ tab
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// This journal transaction also has data for printing
        /// </summary>
        public bool PrintableReceipt { get; set; }
    }
}
