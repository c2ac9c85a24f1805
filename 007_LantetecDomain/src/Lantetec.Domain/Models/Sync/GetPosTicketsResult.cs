/*
 * Result of a ticket fetch: a list of PosTicket objects plus the success flag, error message and
 * exception fields.
 */
using Alvono.Base.PosTicket.Base;
using Lantetec.Domain.Sync;
using System;
using System.Collections.Generic;

namespace Lantetec.Domain.Models.Sync
{
    public class GetPosTicketsResult : IGetPosTicketsResult
    {
        public IList<PosTicket> PosTickets { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
    }
}
