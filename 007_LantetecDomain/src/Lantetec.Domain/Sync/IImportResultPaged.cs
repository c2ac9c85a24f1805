/*
 * Paged import result that adds total and remaining record counts to the import fields.
 */
using System.Collections.Generic;

namespace Lantetec.Domain.Sync
{
    public interface IImportResultPaged : ISyncResult
    {
        int LastExportRecId { get; set; }

        IList<IImportResultItem> Items { get; set; }

        int TotalRecords { get; set; }

        int RemainingRecords { get; set; }

        /// <summary>
        /// Only a getter is declared, so callers read progress but never set it.
        /// </summary>
        double Progress { get; }
    }
}
