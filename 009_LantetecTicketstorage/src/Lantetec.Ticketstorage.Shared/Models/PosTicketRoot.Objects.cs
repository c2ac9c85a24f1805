/*
 * Takes the first ticket object of the requested type from GetObjectsOfType's sequence, giving
 * null when that sequence is empty.
 */
using System.Linq;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;

namespace Lantetec.Ticketstorage
{
    public partial class PosTicketRoot
    {
        private T GetFirstObjectOfType<T>(TicketObjectTypes ticketObjectType)
            where T : PosTicketObject
        {
            return GetObjectsOfType<T>(ticketObjectType).FirstOrDefault();
        }
    }
}
