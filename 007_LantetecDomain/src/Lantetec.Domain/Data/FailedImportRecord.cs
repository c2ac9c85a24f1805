using System;
using SQLite;

namespace Lantetec.Domain.Data
{
    /// <summary>
    /// A back-office export record that could not be imported, kept with its error.
    /// </summary>
    public class FailedImportRecord
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        public string ItemType { get; set; }

        public long? BosRecordKey { get; set; }

        public string BosRecordData { get; set; }

        public string Error { get; set; }

        public DateTime Created { get; set; }

        public DateTime LastProcessed { get; set; }
    }
}
