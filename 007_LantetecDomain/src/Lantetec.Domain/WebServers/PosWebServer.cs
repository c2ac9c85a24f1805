/*
 * Serves the Web API under "/api" on port 8088, both on the machine's local IP and on loopback. It
 * also adds a WebSocket module at "/pos" that pushes messages from the web socket service to
 * connected clients.
 */
namespace Lantetec.Domain.WebServers {
    using Alvono.Forms.Services;
    using EmbedIO.WebSockets;
    using Lantetec.Domain.Interfaces;

    public class PosWebServer : EmbedIOWebServer
    {
        private readonly IWebSocketService _webSocketService;

        private readonly NetworkService _networkService;

        public PosWebServer(IWebSocketService webSocketService, NetworkService networkService)
        {
            _webSocketService = webSocketService;

            _networkService = networkService;
        }

        public override string[] UrlPrefixes
        {
            get
            {
                // The local IP is looked up again each time the prefixes are read, so it reflects
                // the network state at that moment.
                var urlLocalIp = $"http://{_networkService.GetLocalIP()}:8088";

                var urlLocalhost = $"http://127.0.0.1:8088";

                return new[]
                {
                    urlLocalIp,
                    urlLocalhost,
                };
            }
        }

        protected override string Prefix => "/api";

        /// <summary>
        /// Each read builds a new module, and its constructor subscribes that module to the
        /// service's events.
        /// </summary>
        protected override WebSocketModule WebsocketModule => new PosWebsocketModule("/pos", _webSocketService);        
    }
}
