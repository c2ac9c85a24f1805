/*
 * Unpaged import result with the items and the last export record id as an int.
 */
using System.Collections.Generic;

namespace Lantetec.Domain.Sync
{
    public interface IImportResult : ISyncResult
    {
        int LastExportRecId { get; set; }

        IList<IImportResultItem> Items { get; set; }
    }
}
