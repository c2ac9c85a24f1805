using System;

namespace Lantetec.Domain.Sync
{
    /// <summary>
    /// Status shared by all sync results: a success flag, error text and an exception.
    /// </summary>
    public interface ISyncResult
    {
        bool Success { get; set; }

        string ErrorMessage { get; set; }

        Exception Exception { get; set; }
    }
}
