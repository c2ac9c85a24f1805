/*
 * One imported record: its own id, a FenritixExportRecordType, a long key and the record data as a
 * string.
 */
using Alvono.Base.Enum;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Models.Sync
{
    public class ImportResultItem : IImportResultItem
    {
        public long Id { get; set; }
        public FenritixExportRecordType BosRecordType { get; set; }
        public long BosRecordKey { get; set; }
        public string BosRecordData { get; set; }
    }
}
