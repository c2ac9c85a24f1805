/*
 * Wraps Device.BeginInvokeOnMainThread so callers can await UI-thread work. Every method queues
 * its work, even when called from the main thread. The awaitable methods report completion or
 * failure through a TaskCompletionSource, and the Action and Func<Task> overloads adapt their work
 * into InvokeOnMainThreadAsync<T>.
 */
using System;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Xamarin.Forms;

namespace Alvono.Forms.Services
{
    /// <summary>
    /// Runs work on the UI thread. The Begin… forms return once the work has started, the others once it is done.
    /// </summary>
    public class MainThreadService : IMainThreadService
    {
        public void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }

        public Task BeginInvokeOnMainThreadAsync(Func<Task> function)
        {
            var started = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // The returned task is not awaited. The result completes as soon as function
                    // hands back its task, and only an exception thrown before that point faults
                    // it.
                    function();
                    started.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    started.TrySetException(ex);
                }
            });
            return started.Task;
        }

        public Task InvokeOnMainThreadActionAsync(Action action)
        {
            return InvokeOnMainThreadAsync(() =>
            {
                action();
                return Task.FromResult(true);
            });
        }

        public Task InvokeOnMainThreadAsync(Func<Task> function)
        {
            return InvokeOnMainThreadAsync(async () =>
            {
                await function();
                return true;
            });
        }

        public Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> function)
        {
            var done = new TaskCompletionSource<T>();
            // Because the work is queued, blocking the main thread on the returned task would
            // never let it run; await the task instead. Exceptions from function, whether
            // synchronous or asynchronous, fault the returned task rather than being lost in the
            // async lambda.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    done.TrySetResult(await function());
                }
                catch (Exception ex)
                {
                    done.TrySetException(ex);
                }
            });
            return done.Task;
        }
    }
}
