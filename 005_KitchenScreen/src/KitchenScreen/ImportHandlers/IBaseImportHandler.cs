/*
 * Declares a handler that applies a batch of imported records, either as inserts or updates or as
 * deletions, with the last imported id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantetec.Domain.Sync;

namespace KitchenScreen.ImportHandlers
{
    public interface IBaseImportHandler
    {
        Task HandleInsertOrUpdate(List<ImportResultItem> fenritixExports, long lastImportedId);
        Task HandleDelete(List<ImportResultItem> fenritixExports, long lastImportedId);
    }
}
