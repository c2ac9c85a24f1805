/*
 * Wraps a WebSocketSharp socket and exposes its lifecycle and messages as events. Incoming text
 * that parses as a WebSocketMessageAction raises ActionReceived, and any other text raises
 * MessageReceived. Errors and closes both surface as Disconnected. Connecting runs in the
 * background, so callers learn the outcome only through Connected or Disconnected.
 */
using System;
using WebSocketSharp;

namespace Alvono.Base.WebSocketCommunication
{
    public class WsClient : IDisposable
    {
        private readonly WebSocket _ws;

        public event EventHandler<string> MessageReceived;
        public event EventHandler<WebSocketMessageAction> ActionReceived;
        public event EventHandler Connected;
        public event EventHandler Disconnected;

        public bool IsAlive => _ws?.IsAlive ?? false;

        public WsClient(string uri)
        {
            _ws = new WebSocket(uri);
            _ws.OnOpen += (s, e) => Connected?.Invoke(this, EventArgs.Empty);
            _ws.OnError += (s, e) => Disconnected?.Invoke(this, EventArgs.Empty);
            _ws.OnMessage += (sender, e) =>
            {
                // Enum.TryParse also accepts numeric strings, so a message made only of digits can
                // come through as an action instead of as text.
                if (System.Enum.TryParse(e.Data, out WebSocketMessageAction action))
                {
                    ActionReceived?.Invoke(this, action);
                }
                else
                {
                    MessageReceived?.Invoke(this, e.Data);
                }
            };
            _ws.OnClose += (s, e) => Disconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns at once; the connection attempt runs on the thread pool with a 5 second wait
        /// time.
        /// </summary>
        public void ConnectAsync()
        {
            _ws.WaitTime = TimeSpan.FromSeconds(5);
            // WebSocketSharp's ConnectAsync starts Connect through Delegate.BeginInvoke, which .NET does not support
            System.Threading.Tasks.Task.Run(_ws.Connect);
        }

        /// <summary>
        /// Closes the socket, which can raise Disconnected through the close handler.
        /// </summary>
        public void Dispose()
        {
            _ws.Close();
        }
    }
}
