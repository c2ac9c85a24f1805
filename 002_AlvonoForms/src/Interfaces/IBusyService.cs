using System;
using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    /// <summary>
    /// Busy service for start/stop busy indicator
    /// </summary>
    public interface IBusyService
    {
        /// <summary>
        /// Return busy feature is on or off
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Call action with busy indicator
        /// </summary>
        /// <param name="busyAction"></param>
        /// <returns></returns>
        Task BusyCallOnMainThread(Action busyAction);

        /// <summary>
        /// Call function with busy indicator
        /// </summary>
        /// <param name="busyFunction"></param>
        /// <returns></returns>
        Task BusyCallOnMainThread(Func<Task> busyFunction);

        /// <summary>
        /// Call function with busy indicator, a task result will be returned
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="busyFunction"></param>
        /// <returns></returns>
        Task<TResult> BusyCallOnMainThread<TResult>(Func<Task<TResult>> busyFunction);

        /// <summary>
        /// Start busy indicator
        /// </summary>
        /// <param name="message"></param>
        /// <param name="resetTimeOut">restart the indicator's time-out (this busy view has none)</param>
        Task Start(string message = "", bool resetTimeOut = true);

        /// <summary>
        /// Stop busy indicator
        /// </summary>
        Task Stop();

        /// <summary>
        /// Change the message of the running busy indicator
        /// </summary>
        Task SetMessage(string message);
    }
}
