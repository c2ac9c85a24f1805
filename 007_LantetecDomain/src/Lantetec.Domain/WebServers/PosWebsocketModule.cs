/*
 * A one-way WebSocket endpoint that broadcasts every string and action raised by IWebSocketService
 * to all clients connected at its path. It ignores incoming client messages.
 */
namespace Lantetec.Domain.WebServers {
    using System;
    using System.Threading.Tasks;
    using Alvono.Base.WebSocketCommunication;
    using EmbedIO.WebSockets;
    using Lantetec.Domain;
    using Lantetec.Domain.Interfaces;

    public class PosWebsocketModule : WebSocketModule
    {
        public PosWebsocketModule(string urlPath, IWebSocketService webSocketService)
            : base(urlPath, true)
        {
            webSocketService.OnSend += HandleOnSendMessage;

            webSocketService.OnSendAction += HandleOnSendAction;
        }

        /// <summary>
        /// Actions are sent as the name of their enum member rather than its numeric value.
        /// </summary>
        private async void HandleOnSendAction(object sender, WebSocketMessageAction e)
        {
            await BroadcastAsync(Enum.GetName(typeof(WebSocketMessageAction), e));
        }

        private async void HandleOnSendMessage(object sender, string e)
        {
            await BroadcastAsync(e);
        }

        protected override Task OnMessageReceivedAsync(
            IWebSocketContext context,
            byte[] buffer,
            IWebSocketReceiveResult result) => Task.CompletedTask;
    }
}
