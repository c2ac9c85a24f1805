/*
 * Import response with the last export record id and a list of records, each holding an id, a
 * record type, a numeric key and its data as a string.
 */
using System.Collections.Generic;
using Alvono.Base.Base.Enums;

namespace Lantetec.Domain.Sync
{
    public class ImportResult
    {
        public int LastExportRecId { get; set; }
        public IList<ImportResultItem> Items { get; set; }
    }

    public class ImportResultItem
    {
        public long Id { get; set; }
        public FenritixExportRecordType BosRecordType { get; set; }
        public long BosRecordKey { get; set; }
        public string BosRecordData { get; set; }
    }
}
