/*
 * Declares a synchronous call that sends a POS ticket and returns an EpsonTSEResult.
 */
using Alvono.Base.PosTicket.Base;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Interfaces
{
    public interface IEpsonTSEService
    {
        EpsonTSEResult SendTransaction(PosTicket ticket);
    }
}
