// Stand-in for a SIX payment terminal (a device) that the TimApi stand-in drives over TCP on 127.0.0.1 (see TimApi.cs).
// It answers each transaction from what it carries: the customer presents a card after CardWait; an amount ending in
// 99 cents is declined, any other purchase or credit is approved with the card data, a sequence number and the
// cardholder and merchant receipts (amount, currency, POS id, terminal id). A cancel while it waits for the card ends
// the transaction as cancelled.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SIX.TimApi.StandIn
{
    public sealed class SixTerminal : IDisposable
    {
        readonly TcpListener _listener = new(IPAddress.Loopback, 0);
        int _sequence;

        /// <summary>How long the customer takes to present the card.</summary>
        public TimeSpan CardWait { get; set; } = TimeSpan.FromMilliseconds(100);
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public SixTerminal()
        {
            _listener.Start();
            _ = Accept();
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); } catch { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            {
                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                TaskCompletionSource<bool> cancelled = null;
                try
                {
                    for (var line = await reader.ReadLineAsync(); line != null; line = await reader.ReadLineAsync())
                    {
                        var request = JsonNode.Parse(line);
                        if ((string)request["command"] == "cancel") { cancelled?.TrySetResult(true); continue; }
                        cancelled = new TaskCompletionSource<bool>();
                        _ = Transact(request, cancelled.Task, writer);
                    }
                }
                catch (IOException) { }
            }
        }

        async Task Transact(JsonNode request, Task cancelled, StreamWriter writer)
        {
            var amount = (decimal)request["amount"];
            var currency = (string)request["currency"];
            JsonObject result;
            if (await Task.WhenAny(cancelled, Task.Delay(CardWait)) == cancelled)
                result = new JsonObject { ["kind"] = "result", ["error"] = "Transaction cancelled" };
            else
            {
                Write(writer, new JsonObject { ["kind"] = "status", ["status"] = new JsonObject { ["TransactionStatus"] = 2, ["DisplayContent"] = new JsonArray("Processing", "Please wait") } });
                var card = new JsonObject { ["BrandName"] = "MasterCard", ["CardNumberPrintable"] = "5413 XXXX XXXX 0011" };
                if (amount * 100 % 100 == 99)
                    result = new JsonObject { ["kind"] = "result", ["error"] = "Declined by the card issuer", ["response"] = new JsonObject { ["CardData"] = card } };
                else
                {
                    var sequence = Interlocked.Increment(ref _sequence).ToString("000000");
                    var text = $"{request["type"]}\n{currency} {amount.ToString("0.00", CultureInfo.InvariantCulture)}\nMasterCard 5413 XXXX XXXX 0011\nPOS {request["posId"]} Trm {request["terminalId"]}\nSeq {sequence}\nAPPROVED";
                    result = new JsonObject
                    {
                        ["kind"] = "result",
                        ["response"] = new JsonObject
                        {
                            ["TransactionInformation"] = new JsonObject { ["TransSeq"] = sequence },
                            ["CardData"] = card,
                            ["PrintData"] = new JsonObject { ["CardholderReceipt"] = "CARDHOLDER\n" + text, ["MerchantReceipt"] = "MERCHANT\n" + text }
                        }
                    };
                }
            }
            Write(writer, result);
        }

        static void Write(StreamWriter writer, JsonObject message)
        {
            lock (writer) writer.WriteLine(message.ToJsonString());
        }

        public void Dispose() => _listener.Stop();
    }
}
