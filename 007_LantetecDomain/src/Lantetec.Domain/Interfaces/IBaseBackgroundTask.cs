using Lantetec.Domain.Mobile.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantetec.Domain.Interfaces
{
    /// <summary>
    /// Manage a task than run in background
    /// </summary>
    public interface IBaseBackgroundTask
    {

        /// <summary>
        /// Start background task
        /// </summary>
        /// <returns>True when task is resumed or start, false if task is already in progress</returns>
        Task<BaseResult> Start();

        /// <summary>
        /// Stop the task
        /// </summary>
        /// <returns>True when task is stopped, false if task is not running</returns>
        Task<BaseResult> Stop();

        /// <summary>
        /// Is this task running in the background. True when running false when task is stopped
        /// </summary>
        bool InProgress { get; }

        /// <summary>
        /// Get list of progress events that can be handled by user of this service
        /// </summary>
        IList<TEventArgs> GetProgressEvents<TEventArgs>();


        /// <summary>
        /// The interval in seconds between event handler is called
        /// </summary>
        int IntervalInSecond { get; set; }

        /// <summary>
        /// Both this and IsCanceled have public setters, so any holder of the interface can change
        /// them, not only the task itself.
        /// </summary>
        bool StartImmediately { get; set; }

        /// <summary>
        /// Setting this flag is separate from calling Stop; nothing in the interface ties one to
        /// the other.
        /// </summary>
        bool IsCanceled { get; set; }
    }
}
