/*
 * Export request that wraps one PosTicket, and an export result that adds nothing to ISyncResult.
 */
using Alvono.Base.PosTicket.Base;

namespace Lantetec.Domain.Sync
{
    public interface IExportRequest
    {
        PosTicket PosTicket { get; set; }
    }

    public interface IExportResult : ISyncResult
    {
    }
}
