/*
 * Small doubles for the services under test. TestLog records each call as a line of text, and
 * tests read TestLog.Lines to see what was logged. TestBuilder answers Resolve from the objects it
 * was given, or else builds the type through reflection, so fakes passed in reach the constructors
 * that need them.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.Tests
{
    /// <summary>Log that keeps its lines, for the services under test</summary>
    class TestLog : ILogService
    {
        public readonly List<string> Lines = new List<string>();
        /// <summary>
        /// Each line is the level tag, a colon and the text, so a test can match on a prefix such
        /// as EXC.
        /// </summary>
        void Add(string level, string text) => Lines.Add(level + ": " + text);
        /// <summary>
        /// Every Exception overload writes the method, the message and the exception's own message,
        /// in that order. A null method or message leaves an empty gap in the line.
        /// </summary>
        public void Exception<T>(System.Exception exception, bool fullStack = false, string method = null, string message = "", (string key, string value) context = default) => Add("EXC", $"{method} {message} {exception.Message}");
        public void Exception<T>(string message, System.Exception exception, bool fullStack = false, string method = null, (string key, string value) context = default) => Add("EXC", $"{method} {message} {exception.Message}");
        public void Exception<T>(T callerInstance, System.Exception exception, bool fullStack = false, string method = null, string message = null, (string key, string value) context = default) => Add("EXC", $"{method} {message} {exception.Message}");
        public void Error<T>(string message, string method = null, (string key, string value) context = default) => Add("ERR", message);
        public void Error<T>(T callerInstance, string message, string method = null, (string key, string value) context = default) => Add("ERR", message);
        public void Warning<T>(string message, string method = null, (string key, string value) context = default) => Add("WRN", message);
        public void Warning<T>(T callerInstance, string message, string method = null, (string key, string value) context = default) => Add("WRN", message);
        public void Information<T>(string message, string method = null, (string key, string value) context = default) => Add("INF", message);
        public void Information<T>(T callerInstance, string message, string method = null, (string key, string value) context = default) => Add("INF", message);
        public void Debug<T>(string message, string method = null, (string key, string value) context = default) => Add("DBG", message);
        public void Debug<T>(T callerInstance, string message, string method = null, (string key, string value) context = default) => Add("DBG", message);
        public void Initialize(string instanceInfo) { }
        public void DetailedLoggingEnabled(bool enabled) { }
    }

    /// <summary>Resolves a class through its first constructor from the given services, as the apps' container does</summary>
    class TestBuilder : IDependencyBuilder
    {
        readonly object[] _services;
        /// <summary>
        /// The services keep the order they were given in. When several of them fit a type, the
        /// first one wins.
        /// </summary>
        public TestBuilder(params object[] services) => _services = services;
        public object Resolve(System.Type type)
        {
            // A given object that is an instance of the requested type is returned as is, and this
            // includes a match through an interface it implements.
            var existing = _services.FirstOrDefault(type.IsInstanceOfType);
            if (existing != null) return existing;
            // Otherwise a new instance is built from the first public constructor, and each
            // parameter is resolved the same way in turn. Nothing is cached, so two calls give two
            // objects. A type with no public constructor, such as an interface with no matching
            // service, fails on the empty array.
            var ctor = type.GetConstructors()[0];
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));
        /// <summary>
        /// ResolveSafe behaves exactly like Resolve, and Register records nothing.
        /// </summary>
        public T ResolveSafe<T>() where T : class => Resolve<T>();
        public void Register<T>() where T : class { }
        public void Dispose() { }
    }
}
