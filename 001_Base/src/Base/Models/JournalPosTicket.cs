/*
 * Flat summary of one recorded ticket: its keys and number, UTC transaction time, ticket type, and
 * the location where it was made.
 */
using Alvono.Base.PosTicket.Enums;
using System;

namespace Alvono.Base.Models
{
    public class JournalPosTicket
    {
        public long TransactionKey { get; set; }
        public Guid Guid { get; set; }
        public long TicketNumber { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public TicketTypeEnum TicketType { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
    }
}
