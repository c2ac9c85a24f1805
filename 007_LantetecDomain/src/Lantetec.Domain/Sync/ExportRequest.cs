/*
 * Request body that carries a single POS ticket to export.
 */
using Alvono.Base.Invoice.Base;
using Alvono.Base.PosTicket.Base;

namespace Lantetec.Domain.Sync
{
    public class ExportRequest
    {
        public PosTicket PosTicket { get; set; }
    }
}
