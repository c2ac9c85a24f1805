/*
 * One imported record: its own long id plus a record type, a long record key and the record data
 * as a string.
 */
using Alvono.Base.Enum;

namespace Lantetec.Domain.Sync
{
    public interface IImportResultItem
    {
        long Id { get; set; }

        FenritixExportRecordType BosRecordType { get; set; }

        long BosRecordKey { get; set; }

        string BosRecordData { get; set; }
    }
}
