/*
 * Supplies the base logging service with the app name, log endpoint, token and environment taken
 * from global state and configuration. It also extends the Serilog setup with context enrichment
 * and an optional local file.
 */
using Alvono.Forms.Interfaces;
using Serilog;
using Serilog.Events;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    public class LogService : BaseLogService
    {
        IGlobalState _globalState;
        IGlobalStateConfig _globalStateConfig;

        public LogService(IGlobalState globalState, IAppInfo appInfo, IGlobalStateConfig globalStateConfig, IStorageService storageService) : base(appInfo, storageService)
        {
            _globalState = globalState;
            _globalStateConfig = globalStateConfig;
        }

        protected override string AppName { get { return _globalState.AppName; } }
        /// <summary>
        /// Read from configuration on each access; null when the LogToken key is not set.
        /// </summary>
        protected override string LogToken { get { return _globalStateConfig.GetDefaultValue<string>("LogToken", null); } }
        protected override string LogUrl { get { return _globalState.LogUrl; } }
        protected override string EnvironmentText { get { return _globalState.Environment; } }

        protected override LoggerConfiguration Initialize(LoggerConfiguration loggerConfiguration)
        {
            var customLogEnricher = new CustomLogEnricher(_globalState);

            loggerConfiguration.Enrich.With(customLogEnricher);

            // File output is off unless the LogToFile setting is true. When it is on, lines go to
            // log.txt in the base class's log directory, with millisecond timestamps, UTC offset,
            // level and source context.
            var logToFile = _globalStateConfig.GetDefaultValue<bool>("LogToFile", false);
            if (logToFile)
            {
                loggerConfiguration.WriteTo.File(System.IO.Path.Combine(_logDirectory, "log.txt"), outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] [{SourceContext}] {Message}{NewLine}{Exception}");
            }

            return loggerConfiguration;
        }
    }
}
