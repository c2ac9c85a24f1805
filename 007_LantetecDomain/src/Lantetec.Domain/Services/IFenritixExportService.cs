/*
 * Service-level counterpart of IBaseImportHandler, with the same insert-or-update and delete batch
 * calls, but progress handlers are attached and detached through methods instead of an event.
 */
using System;
using System.Collections.Generic;

using Lantetec.Domain.Enums;
using Lantetec.Domain.Sync;

namespace Lantetec.Domain.Services
{
    public interface IFenritixExportService
    {
        void ProcessInsertOrUpdateRecords(List<IImportResultItem> fenritixExports, long lastImportedId,
                                          bool isInitialImport);

        void ProcessDeleteRecords(List<IImportResultItem> fenritixExports, long lastImportedId);

        /// <summary>
        /// Takes the same progress delegate type as the handler event.
        /// </summary>
        void SubscribeEvents(Action<SynchronizeProgressEventArgs> onProgress);

        void UnsubscribeEvents(Action<SynchronizeProgressEventArgs> onProgress);
    }
}
