/*
 * Outcome of an export: a success flag, an optional error message and an exception, nothing else.
 */
using Lantetec.Domain.Sync;
using System;

namespace Lantetec.Domain.Models.Sync
{
    public class ExportResult : IExportResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
    }
}
