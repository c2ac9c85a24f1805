/*
 * Relays outgoing websocket messages to subscribers: strings and Json.NET-serialized objects go
 * through OnSend, and message actions go through OnSendAction. With no subscriber, a send does
 * nothing.
 */
using System;
using Alvono.Base.WebSocketCommunication;
using Newtonsoft.Json;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    public class WebsocketService : IWebSocketService
    {
        public event EventHandler<string> OnSend;

        public void Send(string payload) => OnSend?.Invoke(this, payload);

        public void Send<T>(T payload)
        {
            var json = JsonConvert.SerializeObject(payload);
            Send(json);
        }

        public event EventHandler<WebSocketMessageAction> OnSendAction;

        public void Send(WebSocketMessageAction action) => OnSendAction?.Invoke(this, action);
    }
}
