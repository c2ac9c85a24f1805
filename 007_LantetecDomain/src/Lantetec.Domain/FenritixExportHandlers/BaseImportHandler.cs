/*
 * Contract for handlers that apply imported record batches, either as inserts or updates or as
 * deletes, and report progress through an event.
 */
using System;
using System.Collections.Generic;

using Lantetec.Domain.Enums;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.FenritixExportHandlers
{
    public interface IBaseImportHandler
    {
        void HandleInsertOrUpdate(List<IImportResultItem> fenritixExports, long lastImportedId, bool isInitialImport);

        void HandleDelete(List<IImportResultItem> fenritixExports, long lastImportedId);

        event Action<SynchronizeProgressEventArgs> OnProgressEvent;
    }
}
