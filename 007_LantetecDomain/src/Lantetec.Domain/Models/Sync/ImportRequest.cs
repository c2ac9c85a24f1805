/*
 * Parameters for an import call: terminal id, LastImportId, a type name and the batch size.
 */
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Models.Sync
{
    public class ImportRequest : IImportRequest
    {
        public string TerminalId { get; set; }
        public long LastImportId { get; set; }
        public string TypeName { get; set; }
        public int BatchSize { get; set; }
    }
}
