/*
 * Declares a service that processes a batch of imported records, either as inserts or updates or
 * as deletions, along with the last imported id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantetec.Domain.Sync;

namespace KitchenScreen.Interfaces
{
    public interface IFenritixExportService
    {
        Task ProcessInsertOrUpdateRecords(List<ImportResultItem> fenritixExports, long lastImportedId);
        Task ProcessDeleteRecords(List<ImportResultItem> fenritixExports, long lastImportedId);
    }
}
