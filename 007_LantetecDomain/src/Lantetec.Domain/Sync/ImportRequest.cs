/*
 * Import batch request giving the terminal, the last imported id, a type name and a batch size.
 */
namespace Lantetec.Domain.Sync
{
    public class ImportRequest
    {
        public string TerminalId { get; set; }
        public long LastImportId { get; set; }
        public string TypeName { get; set; }
        public int BatchSize { get; set; }
    }
}
