/*
 * Immutable synchronization outcome that adds the last processed id, an item count and an optional
 * last timestamp to BaseResult's success flag and message.
 */
using System;
using Lantetec.Domain.Mobile.Base;

namespace Lantetec.Domain.Models
{
    public class SynchronizeResult : BaseResult
    {
        private readonly DateTime? lastDateTime;

        /// <summary>
        /// The default instance means a successful sync with nothing processed: id 0, count 0, no
        /// timestamp and an empty message.
        /// </summary>
        public SynchronizeResult()
        {
            LastId = 0;
            Count = 0;
            lastDateTime = null;
            Success = true;
            Message = "";
        }

        /// <summary>
        /// When no message is given, it defaults to an empty string.
        /// </summary>
        public SynchronizeResult(long lastId, int count, DateTime? lastDateTime, bool success, string message = "")
        {
            LastId = lastId;
            Count = count;
            this.lastDateTime = lastDateTime;
            Success = success;
            Message = message;
        }

        public long LastId { get; }

        public int Count { get; }

        public DateTime? LastDateTime => lastDateTime;
    }
}
