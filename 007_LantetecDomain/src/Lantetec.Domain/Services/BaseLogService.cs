/*
 * Provides logging through Serilog's global logger. Initialize must run first: it points
 * Log.Logger at a Seq sink with a disk buffer in the storage log directory, adds application,
 * environment, version, device and instance properties, and then logs a summary of that directory.
 * Subclasses supply AppName and LogToken and may override the server, the environment text and
 * extra configuration. The minimum level comes from a shared switch that DetailedLoggingEnabled
 * flips between Debug and Information. Each level method builds a logger tagged with the type and
 * the calling member, and TryLog discards any error thrown by the non-exception methods.
 */
using System;
using Alvono.Forms.Interfaces;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
namespace Lantetec.Domain.Services
{
    public abstract class BaseLogService : ILogService
    {
        protected string _logDirectory;

        /// <summary>
        /// The switch is handed to the pipeline in Initialize, so changing MinimumLevel later
        /// changes the live logger without rebuilding it.
        /// </summary>
        protected Serilog.Core.LoggingLevelSwitch _levelSwitch { get; set; } = new Serilog.Core.LoggingLevelSwitch(LogEventLevel.Information);

        protected BaseLogService(IAppInfo appInfo, IStorageService storageService)
        {
            AppInfo = appInfo;
            _logDirectory = storageService.LogDirectory;
        }

        public IAppInfo AppInfo { get; }

        protected virtual string LogUrl => "https://seqlog.example:5344";

        protected abstract string AppName { get; }

        protected abstract string LogToken { get; }

        protected virtual string EnvironmentText => string.Empty;

        public void DetailedLoggingEnabled(bool enabled)
        {
            _levelSwitch.MinimumLevel = enabled 
                ? LogEventLevel.Debug 
                : LogEventLevel.Information;
        }

        public void Initialize(string instanceInfo)
        {
            // For example, version "2.1" and build "45" produce "2.1-45".
            var version = $"{AppInfo.GetVersion()}-{AppInfo.GetBuild()}";
            var hardwareId = AppInfo.GetDeviceId();

            // The Seq sink uses this as the base file name for buffering events on disk before
            // they are sent.
            var seqFile = Path.Combine(_logDirectory, "seqfile");

            // The sink itself lets through every level (Verbose), so filtering is left to the
            // level switch. It posts up to 1000 events per batch, caps a single event body at
            // 262144 bytes and queues up to 100000 events.
            var loggerConfiguration = new LoggerConfiguration()
                .WriteTo.Seq(LogUrl, LogEventLevel.Verbose, 1000, null, LogToken, bufferBaseFilename: seqFile, bufferSizeLimitBytes: null, eventBodyLimitBytes: 1024*256, controlLevelSwitch: null, messageHandler:new HttpClientHandlerCustomValidation(), retainedInvalidPayloadsLimitBytes: null, queueSizeLimit: 100000)
                .MinimumLevel.ControlledBy(_levelSwitch)
                .Enrich.WithProperty("Application", AppName)
                .Enrich.WithProperty("Environment", EnvironmentText)
                .Enrich.WithProperty("Version", version)
                .Enrich.WithProperty("HardwareId", hardwareId)
                .Enrich.WithProperty("Instance", instanceInfo);

            // This hook runs after the standard setup and before CreateLogger, so overrides can
            // add sinks or enrichers on top of it.
            loggerConfiguration = Initialize(loggerConfiguration);

            // This replaces the static global logger, so every user of Log writes to it from here
            // on.
            Log.Logger = loggerConfiguration.CreateLogger(); 

            // This runs after the logger is created so that the directory summary is sent through
            // it.
            InspectLogDir();     
        }

        private void InspectLogDir()
        {
            try
            {
                // Nainspecteer de directory waar de logs verzameld worden

                var loggerDirectory = Directory.Exists(_logDirectory) ? _logDirectory : null;

                if (loggerDirectory == null)
                {
                    return;
                }

                // GetFiles without a search option lists only the top-level files, so subfolders
                // are not counted.
                var files = Directory.GetFiles(loggerDirectory);

                long combinedSize = files.Sum(file => new FileInfo(file).Length);

                // Produces, for example, "Log dir contains 3 with total size 4096b".
                this.Information<BaseLogService>(this, $"Log dir contains {files.Count()}" +
                                                 $" with total size {combinedSize}b");

            }
            catch (Exception e)
            {
                this.Exception<BaseLogService>(this, e);
            }
          
        }

        protected virtual LoggerConfiguration Initialize(LoggerConfiguration loggerConfiguration)
        {
            return loggerConfiguration;
        }

        protected ILogger GetLogger<T>(string method, (string Name, string Value) context)
        {
            var logger = Log.Logger.Here<T>(method);

            // The default tuple, with both parts null, adds no extra property.
            if (context.Name != null || context.Value != null)
            {
                logger = logger.ForContext(context.Name, context.Value);
            }

            return logger;
        }

        protected ILogger GetLogger(Type type, string method)
        {
            return Log.Logger.Here(type, method);
        }

        public void Exception<T>(string message, Exception exception, bool fullStack = false, [CallerMemberName] string method = null, (string key, string value) context = default)
        {
            // The message-first overload reorders its arguments and forwards them.
            Exception<T>(exception, fullStack, method, message, context);
        }

        public void Exception<T>(Exception exception, bool fullStack = false, [CallerMemberName] string method = null, string message = "", (string key, string value) context = default)
        {
                // A null message is logged as an empty string.
                GetLogger<T>(method, context).Error(exception, message ?? string.Empty);            
        }

        /// <summary>
        /// callerInstance is never read; it only lets the compiler infer T from the caller.
        /// </summary>
        public void Exception<T>(T callerInstance, Exception exception, bool fullStack = false, [CallerMemberName] string method = null, string message = "", (string key, string value) context = default)
        {
            Exception<T>(exception, fullStack, method, message, context);
        }

        public void Warning<T>(string message, [CallerMemberName] string method = null, (string key, string value) context = default)
        {
            // A factory is passed so that both building the logger and writing the message happen
            // inside TryLog's try block.
            TryLog(() => GetLogger<T>(method, context).Warning, message);
        }

        public void Warning<T>(T callerInstance, string message, [CallerMemberName] string method = null, (string key, string value) context = default)
        {
            Warning<T>(message, method, context);
        }

        public void Debug<T>(string message, [CallerMemberName] string method = null, (string key, string value) context = default)
        {
            TryLog(() => GetLogger<T>(method, context).Debug, message);
        }

        public void Debug<T>(T callerInstance, string message, [CallerMemberName] string method = null, (string key, string value) context = default)
        {
            Debug<T>(message, method, context);
        }

        public void Error<T>(string message, [CallerMemberName] string method = null, (string key, string value) context = default)
        {
            TryLog(() => GetLogger<T>(method, context).Error, message);
        }

        public void Error<T>(T callerInstance, string message, [CallerMemberName] string method = null, (string key, string value) context = default)
        {
            Error<T>(message, method, context);
        }

        public void Information<T>(string message, [CallerMemberName] string method = null, (string key, string value) context = default)
        {
            TryLog(() => GetLogger<T>(method, context).Information, message);
        }

        public void Information<T>(T callerInstance, string message, [CallerMemberName] string method = null, (string key, string value) context = default)
        {
            Information<T>(message, method, context);
        }

        /// <summary>
        /// The factory returns the chosen level method as a delegate, which is then called with the
        /// message.
        /// </summary>
        private void TryLog(Func<System.Action<string>> commandFactory, string msg)
        {
            try
            {
                commandFactory.Invoke().Invoke(msg);
            }
            catch (Exception)
            {
                // Ignore any logging exception
            }
        }
    }
}
