/*
 * Parameters of an import call: the last import id, a terminal id, a type name and a batch size.
 */
namespace Lantetec.Domain.Sync
{
    public interface IImportRequest
    {
        long LastImportId { get; set; }

        string TerminalId { get; set; }

        string TypeName { get; set; }

        int BatchSize { get; set; }
    }
}
