// Stand-in for Swan.Logging (Swan.Lite, which EmbedIO brings): loggers registered by type receive the messages
// that the EmbedIO stand-in logs. Only the members the project calls.
namespace Swan.Logging
{
    public enum LogLevel { None, Trace, Debug, Info, Warning, Error, Fatal }

    public class LogMessageReceivedEventArgs : EventArgs
    {
        public LogMessageReceivedEventArgs(LogLevel messageType, string message) { MessageType = messageType; Message = message; }
        public LogLevel MessageType { get; }
        public string Message { get; }
    }

    public interface ILogger : IDisposable
    {
        LogLevel LogLevel { get; }
        void Log(LogMessageReceivedEventArgs logEvent);
    }

    public static class Logger
    {
        /// <summary>
        /// Starts with no logger, unlike Swan, which registers a console logger.
        /// </summary>
        private static readonly List<ILogger> Loggers = new List<ILogger>();

        public static void RegisterLogger<T>() where T : ILogger
        {
            lock (Loggers)
                Loggers.Add(Activator.CreateInstance<T>());
        }

        internal static void Log(string message, LogLevel level = LogLevel.Debug)
        {
            ILogger[] loggers;
            lock (Loggers)
                loggers = Loggers.ToArray();
            foreach (var logger in loggers.Where(l => l.LogLevel <= level))
                logger.Log(new LogMessageReceivedEventArgs(level, message));
        }
    }
}
