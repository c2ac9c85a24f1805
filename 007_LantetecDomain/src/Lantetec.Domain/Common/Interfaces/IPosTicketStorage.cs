/*
 * Stores one POS ticket asynchronously and reports success as a bool.
 */
using Alvono.Base.PosTicket.Base;
using System.Threading.Tasks;

namespace Lantetec.Domain.Interfaces
{
    public interface IPosTicketStorage
    {
        Task<bool> StorePosTicket(PosTicket posTicket);
    }
}
