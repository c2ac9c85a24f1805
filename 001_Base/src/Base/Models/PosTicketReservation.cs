/*
 * Identifies a transaction by text identifier and GUID, with a flag for a long reservation.
 */
using System;

namespace Alvono.Base.Models
{
    public class PosTicketReservation
    {
        public string TransactionIdentifier { get; set; }
        public Guid TransactionGuid { get; set; }
        public bool LongReservation { get; set; }
    }
}
