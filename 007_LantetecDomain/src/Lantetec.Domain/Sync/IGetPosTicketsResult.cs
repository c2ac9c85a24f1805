/*
 * Sync result that carries a list of PosTicket objects, as returned by GetPosTicketsOfCustomer.
 */
using System.Collections.Generic;

using Alvono.Base.PosTicket.Base;

namespace Lantetec.Domain.Sync
{
    public interface IGetPosTicketsResult : ISyncResult
    {
        IList<PosTicket> PosTickets { get; set; }
    }
}
