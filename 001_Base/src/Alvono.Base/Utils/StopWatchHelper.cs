/*
 * Extension and static helpers that time code with Stopwatch, either by lapping a running
 * stopwatch (stop, read milliseconds, restart) or by timing one delegate call.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Alvono.Base.Utils
{
    public static class StopWatchHelper
    {
        public static Stopwatch CreateAndStart()
        {
            var result = new Stopwatch();
            result.Start();
            return result;
        }
        
        /// <summary>
        /// Restart resets the elapsed time to zero, so each call returns only the span since the
        /// previous lap.
        /// </summary>
        public static long MeasureAndRestart(this Stopwatch @this)
        {
            @this.Stop();
            var result = @this.ElapsedMilliseconds;
            @this.Restart();
            return result;
        }
        
        public static void LogAndRestart(this Stopwatch @this, string comment)
        {
            // Passes a logger that does nothing, so the formatted message is discarded and only
            // the restart has an effect.
            @this.LogAndRestart(comment, str => {});
        }
        
        public static void LogAndRestart(this Stopwatch @this, string comment, Action<string> logMethod)
        {
            @this.Stop();
            logMethod($"{comment} took {@this.ElapsedMilliseconds} ms");
            @this.Restart();
        }

        public static long GetElapsedMilliseconds(Action action)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            
            action();

            stopwatch.Stop();

            return stopwatch.ElapsedMilliseconds;
        }

        /// <summary>
        /// The delegate's own result is returned, and its run time comes back through the out
        /// parameter.
        /// </summary>
        public static T GetElapsedMilliseconds<T>(out long elapsed, Func<T> action)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            var result = action();
            
            stopwatch.Stop();

            elapsed = stopwatch.ElapsedMilliseconds;
            
            return result;
        }

        public static async Task LogElapsedMillisecondsAsync(string comment, Func<Task> action)
        {
            var stopwatch = new Stopwatch();

            stopwatch.Reset();
            stopwatch.Start();

            await action();

            stopwatch.Stop();
        }

        public static void LogElapsedMilliseconds(string comment, Action action)
        {
            var stopwatch = new Stopwatch();

            stopwatch.Reset();
            stopwatch.Start();

            action();

            stopwatch.Stop();
        }
    }
}
