/*
 * A base class that runs an embedded EmbedIO HTTP server. Subclasses supply the URL prefixes and
 * may change the API path or add a WebSocket module. Start builds the server, logs unhandled and
 * HTTP exceptions as warnings, and adds a local session manager. It mounts one Web API controller
 * under Prefix, optionally attaches the WebSocket module, and begins running without waiting.
 * Controller results are written out as JSON by SerializerCallback. Swan log output is sent to the
 * static LogService through the nested logger.
 */
namespace Lantetec.Domain.WebServers {
    using Alvono.Base.Base.Extensions;
    using Alvono.Base.Extensions;
    using Alvono.Forms.Services;
    using EmbedIO;
    using EmbedIO.Utilities;
    using EmbedIO.WebApi;
    using EmbedIO.WebSockets;
    using Newtonsoft.Json;
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using Lantetec.Domain;
    using Alvono.Forms.Interfaces;
    using Swan.Logging;

    public abstract class EmbedIOWebServer : IDisposable
    {
        private WebServer _server;

        /// <summary>
        /// A static constructor runs once per process, so the Swan logger is registered only once
        /// however many servers exist.
        /// </summary>
        static EmbedIOWebServer()
        {            
            Logger.RegisterLogger<EmbedIoLogger>();
        }

        public void Start<T>(Func<T> controllerFactory, ILogService logService = null)
            where T : WebApiController
        {            
            // LogService is static, so every server and the shared EmbedIoLogger write to the
            // service passed to the most recent Start call.
            LogService = logService;
            _server = new WebServer(o => o
                .WithUrlPrefixes(UrlPrefixes).WithMode(HttpListenerMode.EmbedIO))
                .HandleUnhandledException((c, e) =>
                {
                    logService?.Warning<EmbedIOWebServer>(e.Message);

                    return Task.CompletedTask;
                })
                .HandleHttpException((c, e) =>
                {
                    logService?.Warning<EmbedIOWebServer>(e.Message);

                    return Task.CompletedTask;
                })
                     .WithLocalSessionManager()
                .WithWebApi(Prefix, SerializerCallback, m => m.WithController(() => controllerFactory()));

            // Subclasses without a socket module return null here, and the server then has only
            // the API module.
            if (WebsocketModule != null)
            {
                _server.WithModule(WebsocketModule);
            }

            _server.StateChanged += (s, e) => logService?.Debug<EmbedIOWebServer>($"WebServer New State - {e.NewState}. Urls: {string.Join(", ", UrlPrefixes)}");

            // RunAsync is not awaited, so Start returns before the server is listening;
            // IsListening shows the current state.
            _server.RunAsync();
        }

        public abstract string[] UrlPrefixes { get; }

        /// <summary>
        /// Returns false before Start because _server is still null.
        /// </summary>
        public bool IsListening => _server?.State == WebServerState.Listening;

        protected virtual string Prefix { get; } = "/api";

        protected virtual WebSocketModule WebsocketModule => null;

        protected static ILogService LogService { get; private set; }

        public static async Task SerializerCallback(IHttpContext context, object data)
        {
            var json = data.Serialize();

            Validate.NotNull(nameof(context), context).Response.ContentType = "application/json";

            // Writes UTF-8 without a byte order mark; the writer is disposed at the end of the
            // method, which completes the response text.
            using var text = context.OpenResponseText(new UTF8Encoding(false), false, true);

            await text.WriteAsync(json).ConfigureAwait(false);
        }

        public void Dispose()
        {
            _server?.Dispose();
        }

        /// <summary>
        /// Forwards every Swan log message at Debug level. Messages are dropped until some Start
        /// call has set LogService.
        /// </summary>
        private class EmbedIoLogger : ILogger
        {
            public LogLevel LogLevel => LogLevel.Debug;

            public void Dispose()
            {
            }

            public void Log(LogMessageReceivedEventArgs logEvent)
            {
                LogService?.Debug<EmbedIOWebServer>(logEvent.Message);
            }
        }
    }
}
