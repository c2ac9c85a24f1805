/*
 * Carries one progress report of a synchronization as read-only values that are fixed by its
 * constructors.
 */
using System;
using Lantetec.Domain.Data.Enums;
using Lantetec.Domain.Enums;

namespace Lantetec.Domain.Sync
{
    /// <summary>
    /// Progress of a synchronization: what an import handler did with a batch of back-office records.
    /// </summary>
    public class SynchronizeProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Derives Source from the type's name, which is null when no type is given, then adds the
        /// row count, type and data.
        /// </summary>
        public SynchronizeProgressEventArgs(long lastImportedId, int rowsAffected, Type type, object data,
            SynchronizeStatusEnum status, ImportActionEnum action, string message)
            : this(lastImportedId, type?.Name, status, action, message)
        {
            RowsAffected = rowsAffected;
            Type = type;
            Data = data;
        }

        public SynchronizeProgressEventArgs(long lastImportedId, string source, SynchronizeStatusEnum status,
            ImportActionEnum action, string message)
        {
            LastImportedId = lastImportedId;
            Source = source;
            Status = status;
            Action = action;
            Message = message;
        }

        public long LastImportedId { get; }
        public string Source { get; }
        /// <summary>
        /// On the shorter constructor's path, RowsAffected stays 0 and Type and Data stay null.
        /// </summary>
        public int RowsAffected { get; }
        public Type Type { get; }
        public object Data { get; }
        public SynchronizeStatusEnum Status { get; }
        public ImportActionEnum Action { get; }
        public string Message { get; }
    }
}
