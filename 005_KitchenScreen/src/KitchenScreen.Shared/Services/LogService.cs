/*
 * Sets up the app's Serilog logging on top of BaseLogService. It adds an enricher that stamps each
 * event with the current device and signed-in user from the configuration. The enricher reads
 * Config when each event is written, so a later sign-in or device rename appears on later events
 * without rebuilding the logger.
 */
using KitchenScreen.Interfaces;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services;

namespace KitchenScreen.Services
{
    public class LogService : BaseLogService
    {
        protected override string AppName => "KitchenScreen";
        protected override string LogToken { get { return "YOUR_LOG_TOKEN"; } }


        private readonly IConfigurationService _configurationService;

        public LogService(IStorageService storageService, IAppInfo appInfo, IConfigurationService configurationService) : base(appInfo, storageService)
        {
            _configurationService = configurationService;
        }

        /// <summary>
        /// Runs when the base service builds its logger; the same configuration object is returned
        /// with the enricher added.
        /// </summary>
        protected override LoggerConfiguration Initialize(LoggerConfiguration loggerConfiguration)
        {
            var customLogEnricher = new CustomLogEnricher(_configurationService);
            loggerConfiguration.Enrich.With(new[] { customLogEnricher });

            return loggerConfiguration;
        }

        public class CustomLogEnricher : ILogEventEnricher
        {
            private readonly IConfigurationService _configrationService;

            public CustomLogEnricher(IConfigurationService configrationService)
            {
                _configrationService = configrationService;
            }

            public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
            {
                if (_configrationService!= null)
                {
                    AddPropertyIfNotNull(logEvent, propertyFactory, "DeviceId", _configrationService.Config.DeviceId.ToString());
                    AddPropertyIfNotNull(logEvent, propertyFactory, "DeviceName", _configrationService.Config.DeviceName);

                    // User properties are added only while a user is signed in.
                    if (_configrationService.Config.LoggedUser != null)
                    {
                        AddPropertyIfNotNull(logEvent, propertyFactory, "UserId", _configrationService.Config.LoggedUser.Id.ToString());
                        AddPropertyIfNotNull(logEvent, propertyFactory, "UserName", _configrationService.Config.LoggedUser.Name);
                    }
                }
            }

            /// <summary>
            /// Skips a null, empty or whitespace name or value, and AddPropertyIfAbsent keeps any
            /// property of the same name already on the event.
            /// </summary>
            private void AddPropertyIfNotNull(LogEvent logEvent, ILogEventPropertyFactory propertyFactory, string name, string value)
            {
                if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value))
                    logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(name, value));
            }
        }

        /// <summary>
        /// An HttpClientHandler whose certificate callback accepts a server certificate only when
        /// no SSL policy errors were reported.
        /// </summary>
        public class HttpClientHandlerCustomValidation : System.Net.Http.HttpClientHandler
        {
            public HttpClientHandlerCustomValidation()
            {
                ServerCertificateCustomValidationCallback = ValidateServerCertficate;
            }
            
            static bool ValidateServerCertficate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            }
        }
    }
}
