/*
 * Sends raw strings, typed payloads or message actions over a web socket, and exposes OnSend and
 * OnSendAction events for string and action messages.
 */
using System;
using Alvono.Base.WebSocketCommunication;

namespace Lantetec.Domain.Interfaces
{
    public interface IWebSocketService
    {
        void Send(string payload);
        void Send<T>(T payload);
        void Send(WebSocketMessageAction action);
        event EventHandler<string> OnSend;
        event EventHandler<WebSocketMessageAction> OnSendAction;
    }
}
