// Stand-in for the PayPlaza ECR REST service as 007's PayPlazaEftDevice reaches it through its relay, written from that
// caller: each ECR (query "id") POSTs one message ({"<name>":{..}}) and gets the first answer, then GETs the next ones.
// connectRequestMessage answers READY with the address of the pin pad to wake up (a TCP port of this stand-in);
// transactionStartMessage (PURCHASE or REFUND, amount in units) goes through the pin pad: the customer presents a card
// after CardWait; an amount ending in 99 cents is declined (DECLINED_BY_CARD, result FAILURE), any other is approved
// (AUTHORIZATION_OK, SUCCESS) and its receipt (amount, currency, order reference) is sent as a printCommandMessage, whose
// printResultMessage is answered with printCompleteMessage and the disconnect. printRequestMessage sends the last receipt
// again. State lives in memory.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace PayPlaza;

public sealed class PayPlazaServer : IAsyncDisposable
{
    readonly WebApplication _app;
    readonly TcpListener _pinpad = new(IPAddress.Loopback, 0);
    readonly ConcurrentDictionary<string, Channel<JsonObject>> _outbox = new();
    readonly ConcurrentDictionary<string, JsonObject> _lastReceipt = new();
    int _transactions;

    /// <summary>How long the customer takes to present the card.</summary>
    public TimeSpan CardWait { get; set; } = TimeSpan.FromMilliseconds(100);
    public string RelayUrl { get; private set; }
    /// <summary>How often the pin pad was woken up.</summary>
    public int WakeUps;

    PayPlazaServer(WebApplication app) { _app = app; }

    /// <summary>Starts the relay on 127.0.0.1 (port 0: any free port) and the pin pad's wake-up port.</summary>
    public static async Task<PayPlazaServer> Start(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var server = new PayPlazaServer(builder.Build());
        server._app.MapPost("/api/PayplazaFunction", server.Post);
        server._app.MapGet("/api/PayplazaFunction", (string id) => server.Next(id));
        await server._app.StartAsync();
        server.RelayUrl = server._app.Urls.First() + "/api/PayplazaFunction";
        server._pinpad.Start();
        _ = server.WakeUp();
        return server;
    }

    async Task WakeUp()
    {
        while (true)
        {
            try { using var _ = await _pinpad.AcceptTcpClientAsync(); Interlocked.Increment(ref WakeUps); } catch { return; }
        }
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync() { _pinpad.Stop(); await _app.DisposeAsync(); }

    static JsonObject Message(string name, JsonObject body) => new() { [name] = body };

    Channel<JsonObject> Outbox(string ecrId) => _outbox.GetOrAdd(ecrId, _ => Channel.CreateUnbounded<JsonObject>());

    async Task<IResult> Next(string id) => Results.Text((await Outbox(id).Reader.ReadAsync()).ToJsonString(), "application/json");

    async Task<IResult> Post(string id, HttpRequest request)
    {
        var message = (await JsonNode.ParseAsync(request.Body)).AsObject().First();
        var body = message.Value.AsObject();
        switch (message.Key)
        {
            case "connectRequestMessage":
                _outbox[id] = Channel.CreateUnbounded<JsonObject>();
                return Json(Message("connectCompleteMessage", new JsonObject { ["ecrId"] = id, ["connectResultCode"] = "READY",
                    ["terminalWakeUpIpAddress"] = "127.0.0.1", ["terminalWakeUpIpPort"] = ((IPEndPoint)_pinpad.LocalEndpoint).Port.ToString() }));
            case "transactionStartMessage":
                var transactionId = Interlocked.Increment(ref _transactions).ToString("000000");
                _ = Transact(id, transactionId, body);
                return Json(Update(id, transactionId, "PAYMENT_APPLICATION_SELECTED"));
            case "printRequestMessage":
                return _lastReceipt.TryGetValue(id, out var receipt) ? Json(Message("printCommandMessage", receipt)) : Json(Message("abortMessage", new JsonObject { ["ecrId"] = id, ["reason"] = "NO_RECEIPT" }));
            case "printResultMessage":
                return Json(Message("printCompleteMessage", new JsonObject { ["ecrId"] = id, ["resultCode"] = "SUCCESS", ["nextAction"] = "sendDisconnectMessage" }));
            case "disconnectMessage":
                return Json(Message("disconnectCompleteMessage", new JsonObject { ["ecrId"] = id }));
            default:
                return Json(Message("rejectMessage", new JsonObject { ["ecrId"] = id, ["reason"] = "UNKNOWN_MESSAGE" }));
        }
    }

    static IResult Json(JsonObject message) => Results.Text(message.ToJsonString(), "application/json");

    static JsonObject Update(string id, string transactionId, string status) =>
        Message("transactionUpdateMessage", new JsonObject { ["ecrId"] = id, ["status"] = status, ["transactionId"] = transactionId });

    async Task Transact(string id, string transactionId, JsonObject start)
    {
        await Task.Delay(CardWait);
        var outbox = Outbox(id).Writer;
        var units = (long)start["amount"]["units"];
        var currency = (string)start["amount"]["currencyCode"];
        bool approved = units % 100 != 99;
        await outbox.WriteAsync(Update(id, transactionId, approved ? "AUTHORIZATION_OK" : "DECLINED_BY_CARD"));
        await outbox.WriteAsync(Message("transactionCompleteMessage", new JsonObject { ["ecrId"] = id, ["resultCode"] = approved ? "SUCCESS" : "FAILURE",
            ["nextAction"] = approved ? "waitForPrintCommand" : "sendDisconnectMessage", ["transactionId"] = transactionId }));
        if (!approved) return;
        var amount = (units / 100m).ToString("0.00", CultureInfo.InvariantCulture);
        var receipt = new JsonObject
        {
            ["ecrId"] = id, ["appPreferredName"] = "V PAY", ["authorisationCode"] = "A" + transactionId, ["terminalId"] = "PP000042", ["merchantReceipt"] = false,
            ["orderRef"] = (string)start["orderRef"], ["transactionId"] = transactionId, ["panMasked"] = "4871 XXXX XXXX 0019",
            ["formattedReceipt"] = new JsonObject { ["lines"] = new JsonArray("PAYPLAZA", (string)start["type"], "V PAY 4871 XXXX XXXX 0019",
                $"{currency} {amount}", "Order " + (string)start["orderRef"], "Auth A" + transactionId, "APPROVED") }
        };
        _lastReceipt[id] = receipt;
        await outbox.WriteAsync(Message("printCommandMessage", receipt));
    }
}
