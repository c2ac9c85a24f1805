/*
 * Times a delegate with a Stopwatch and reports whole elapsed milliseconds, either as the return
 * value or through an out parameter next to the delegate's result.
 */
using System;
using System.Diagnostics;

namespace DiscountEngine.Core.Utils
{
    public static class StopWatchHelper
    {
        public static long GetElapsedMilliseconds(Action action) {
            var sw = new Stopwatch();
            sw.Start();
            action();
            sw.Stop();
            return sw.ElapsedMilliseconds;
        }

        /// <summary>
        /// If action throws, the exception propagates and no elapsed time reaches the caller.
        /// </summary>
        public static T GetElapsedMilliseconds<T>(out long elapsed, Func<T> action) {
            var sw = new Stopwatch();
            sw.Start();
            var res = action();
            sw.Stop();
            elapsed = sw.ElapsedMilliseconds;
            return res;
        }
    }
}
