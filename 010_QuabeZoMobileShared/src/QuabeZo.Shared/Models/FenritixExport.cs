using System.Collections.Generic;
using Alvono.Base.Enum;

namespace QuabeZo.Shared.Models
{
    /// <summary>
    /// One record of the back office's export feed (fenritixexports/GetUpdates*): a master-data record of a type,
    /// its key and its data as JSON; no data means the record was deleted.
    /// </summary>
    public class FenritixExport
    {
        public long Id { get; set; }
        public FenritixExportRecordType RecordType { get; set; }
        public long RecordKey { get; set; }
        public string RecordData { get; set; }
    }

    /// <summary>A page of the export feed after an id, with the count of all and of the remaining records.</summary>
    public class FenritixExportPaged
    {
        public int TotalCount { get; set; }
        public int RemainingCount { get; set; }
        public List<FenritixExport> Items { get; set; } = new List<FenritixExport>();
    }
}
