/*
 * Import outcome holding IImportResultItem entries and an int LastExportRecId, while ImportRequest
 * keeps its LastImportId as a long.
 */
using Lantetec.Domain.Sync;
using System;
using System.Collections.Generic;

namespace Lantetec.Domain.Models.Sync
{
    public class ImportResult : IImportResult
    {
        public int LastExportRecId { get; set; }
        public IList<IImportResultItem> Items { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
    }
}
