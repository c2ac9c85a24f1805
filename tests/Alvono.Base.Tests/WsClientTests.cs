/*
 * Starts a websocket-sharp server on a free loopback port and connects WsClient to its /orders
 * path. It checks that a broadcast action name raises ActionReceived and that other text goes to
 * MessageReceived. TaskCompletionSources bridge the client's events to awaits, each bounded by a
 * ten-second timeout.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Alvono.Base.WebSocketCommunication;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Alvono.Base.Tests
{
    public class WsClientTests
    {
        /// <summary>
        /// The server side only needs a service at the path to broadcast through.
        /// </summary>
        private class OrdersBehavior : WebSocketBehavior
        {
        }

        [Fact]
        public async Task WsClient_ReceivesTheActionsAServerSends()
        {
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // for the server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var server = new WebSocketServer(IPAddress.Loopback, port, false);
            server.AddWebSocketService<OrdersBehavior>("/orders");
            server.Start();
            try
            {
                var connected = new TaskCompletionSource<bool>();
                var action = new TaskCompletionSource<WebSocketMessageAction>();
                var message = new TaskCompletionSource<string>();
                using (var client = new WsClient($"ws://127.0.0.1:{port}/orders"))
                {
                    // TrySetResult keeps only the first value. Because of that, the later assert
                    // on the JSON text also requires that the action name did not arrive through
                    // MessageReceived.
                    client.ActionReceived += (s, a) => action.TrySetResult(a);
                    client.MessageReceived += (s, m) => message.TrySetResult(m);
                    client.Connected += (s, e) => connected.TrySetResult(true);
                    client.ConnectAsync();
                    await connected.Task.WaitAsync(TimeSpan.FromSeconds(10));
                    Assert.True(client.IsAlive);

                    var sessions = server.WebSocketServices["/orders"].Sessions;
                    // the client sees its open before the server lists the session: wait for it, or the broadcast misses it
                    for (var i = 0; i < 100 && sessions.Count == 0; i++)
                        await Task.Delay(50);
                    sessions.Broadcast("PosTicketOrderCreated");
                    sessions.Broadcast("{\"order\":1}");

                    Assert.Equal(WebSocketMessageAction.PosTicketOrderCreated, await action.Task.WaitAsync(TimeSpan.FromSeconds(10)));
                    Assert.Equal("{\"order\":1}", await message.Task.WaitAsync(TimeSpan.FromSeconds(10)));
                }
            }
            finally
            {
                // Stops the server even when an assert fails.
                server.Stop();
            }
        }
    }
}
