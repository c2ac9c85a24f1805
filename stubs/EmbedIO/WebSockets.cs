// Stand-in for EmbedIO's web socket module (EmbedIO.WebSockets): a module at a path that accepts the web socket requests
// the server receives there (System.Net.WebSockets through HttpListener), keeps the open connections, broadcasts text to
// all of them and hands each message received to OnMessageReceivedAsync. Only the members the project calls.
using System.Net;
using System.Net.WebSockets;
using System.Text;

namespace EmbedIO.WebSockets
{
    public interface IWebSocketContext
    {
        WebSocket WebSocket { get; }
    }

    public interface IWebSocketReceiveResult
    {
        int Count { get; }
        bool EndOfMessage { get; }
    }

    public abstract class WebSocketModule
    {
        private readonly List<Connection> _connections = new List<Connection>();

        /// <summary>
        /// enableConnectionWatchdog is ignored, so connections are never watched for going dead,
        /// unlike EmbedIO, which runs a watchdog over them when it is true.
        /// </summary>
        protected WebSocketModule(string urlPath, bool enableConnectionWatchdog)
        {
            UrlPath = urlPath;
        }

        public string UrlPath { get; }

        protected async Task BroadcastAsync(string payload)
        {
            var buffer = Encoding.UTF8.GetBytes(payload);
            Connection[] connections;
            lock (_connections)
                connections = _connections.ToArray();
            foreach (var connection in connections.Where(c => c.WebSocket.State == WebSocketState.Open))
            {
                await connection.Sending.WaitAsync().ConfigureAwait(false);
                try { await connection.WebSocket.SendAsync(buffer, WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false); }
                catch (Exception ex) { Swan.Logging.Logger.Log(ex.Message); }
                finally { connection.Sending.Release(); }
            }
        }

        protected abstract Task OnMessageReceivedAsync(IWebSocketContext context, byte[] buffer, IWebSocketReceiveResult result);

        internal async Task AcceptAsync(HttpListenerContext listenerContext)
        {
            var connection = new Connection((await listenerContext.AcceptWebSocketAsync(null).ConfigureAwait(false)).WebSocket);
            lock (_connections)
                _connections.Add(connection);
            try
            {
                var buffer = new byte[4096];
                while (connection.WebSocket.State == WebSocketState.Open)
                {
                    var received = await connection.WebSocket.ReceiveAsync(buffer, CancellationToken.None).ConfigureAwait(false);
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        await connection.WebSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).ConfigureAwait(false);
                        break;
                    }
                    await OnMessageReceivedAsync(connection, buffer[..received.Count], new ReceiveResult(received.Count, received.EndOfMessage)).ConfigureAwait(false);
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                lock (_connections)
                    _connections.Remove(connection);
            }
        }

        private sealed class Connection : IWebSocketContext
        {
            public Connection(WebSocket webSocket) { WebSocket = webSocket; }
            public WebSocket WebSocket { get; }
            public SemaphoreSlim Sending { get; } = new SemaphoreSlim(1, 1);
        }

        private sealed record ReceiveResult(int Count, bool EndOfMessage) : IWebSocketReceiveResult;
    }
}
