/*
 * Wraps the single PosTicket to send through an IExportRequest.
 */
using Alvono.Base.PosTicket.Base;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Models.Sync
{
    public class ExportRequest : IExportRequest
    {
        public PosTicket PosTicket { get; set; }
    }
}
