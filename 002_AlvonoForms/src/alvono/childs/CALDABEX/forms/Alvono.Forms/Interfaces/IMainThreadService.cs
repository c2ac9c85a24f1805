/*
 * Runs work on the main thread: one fire-and-forget action call, and awaitable variants for plain
 * actions, task-returning functions and functions that yield a value.
 */
using System;
using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    public interface IMainThreadService
    {
        void BeginInvokeOnMainThread(Action action);
        Task BeginInvokeOnMainThreadAsync(Func<Task> function);
        Task InvokeOnMainThreadActionAsync(Action action);
        Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> function);
        Task InvokeOnMainThreadAsync(Func<Task> function);
    }
}
