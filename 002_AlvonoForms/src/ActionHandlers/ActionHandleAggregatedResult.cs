/*
 * Collects one action run's step results, any undo results, an overall outcome and a message.
 */
using System.Collections.Generic;

namespace Alvono.Forms.ActionHandlers
{
    public class ActionHandleAggregatedResult
    {
        public enum ResultType
        {
            Success,
            Failed,
            UndoFailed,
            RefundNeeded,
            SuccessNotAllDone,
            Failure = Failed
        }

        /// <summary>
        /// Starts as Success, the enum's zero value, until a refund or failure changes it.
        /// </summary>
        public ResultType Result { get; set; }
        public string Message { get; set; }
        public List<ActionHandleResult> ResultList { get; set; } = new List<ActionHandleResult>();
        public List<ActionHandleResult> UndoResultList { get; set; } = new List<ActionHandleResult>();
    }
}
