/*
 * Logging contract with five levels, each offered as a generic overload and as one taking the
 * caller instance. The type argument T ties an entry to a type. CallerMemberName fills in the
 * calling method unless it is passed, and an optional key and value pair adds context. Initialize
 * and DetailedLoggingEnabled set up the logger itself.
 */
using System;
using System.Runtime.CompilerServices;

namespace Alvono.Forms.Interfaces
{
    public interface ILogService
    {
        /// <summary>
        /// The three Exception&lt;T&gt; overloads differ in what comes first: the exception, a
        /// message, or the caller instance.
        /// </summary>
        void Exception<T>(Exception exception, bool fullStack = false, [CallerMemberName] string method = null, string message = "", (string key, string value) context = default);
        void Exception<T>(string message, Exception exception, bool fullStack = false, [CallerMemberName] string method = null, (string key, string value) context = default);
        void Exception<T>(T callerInstance, Exception exception, bool fullStack = false, [CallerMemberName] string method = null, string message = null, (string key, string value) context = default);
        /// <summary>
        /// Default bodies forward to the first overload with T as object. This one passes no
        /// message, so it falls back to the empty default.
        /// </summary>
        void Exception(Exception exception, bool fullStack = false, [CallerMemberName] string method = null) => Exception<object>(exception, fullStack, method);
        void Exception(Exception exception, bool fullStack, string method, string message) => Exception<object>(exception, fullStack, method, message);
        void Error<T>(string message,
            [CallerMemberName] string method = null,
            (string key, string value) context = default);

        /// <summary>
        /// The context tuple defaults to a pair of nulls when not given.
        /// </summary>
        void Error<T>(T callerInstance, string message,
            [CallerMemberName] string method = null, (string key, string value) context = default);


        void Warning<T>(string message,
            [CallerMemberName] string method = null, (string key, string value) context = default);

        void Warning<T>(T callerInstance, string message,
            [CallerMemberName] string method = null, (string key, string value) context = default);


        void Information<T>(string message,
            [CallerMemberName] string method = null, (string key, string value) context = default);

        void Information<T>(T callerInstance, string message,
            [CallerMemberName] string method = null, (string key, string value) context = default);


        void Debug<T>(string message,
            [CallerMemberName] string method = null, (string key, string value) context = default);

        void Debug<T>(T callerInstance, string message,
            [CallerMemberName] string method = null, (string key, string value) context = default);

        void Initialize(string instanceInfo);
        void DetailedLoggingEnabled(bool enabled);
    }
}
