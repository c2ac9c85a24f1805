// Stand-in for the Lanvato (RenbeTix) ticket-vending service that 007's LanvatoApiService calls: a cash register is
// activated with its merchant code and gets the LPOST_AUTH session cookie, which every other call must carry (else 400,
// which the client reads as "device not authenticated"); sessions, reader events, products added to a session's order,
// payment start and result. Written from those callers; the state is kept per session in memory.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Lanvato;

public sealed class LanvatoServer : IAsyncDisposable
{
    const string Root = "/ovhost/rest/";
    // The products a register can sell: reference number, description, article and price in cents.
    static readonly (string Ref, string Description, string Article, int Price)[] Products =
        [("1001", "Dagkaart", "A-1001", 750), ("1002", "Weekkaart", "A-1002", 2950), ("2001", "OV kaart saldo", "A-2001", 1000)];

    readonly WebApplication _app;
    readonly ConcurrentDictionary<string, string> _registers = new(); // cookie → cash register
    readonly ConcurrentDictionary<string, Session> _sessions = new();
    int _nextOrder = 1;

    sealed class Session
    {
        public string Register;
        public int OrderId;
        public string State = "OPEN"; // OPEN, PAYMENT_STARTED, PAID, PAYMENT_FAILED
        public List<JsonObject> Items = new();
        public int Amount => Items.Sum(i => (int)i["priceAtSale"]);
    }

    public string RestUrl { get; private set; }
    public string WebUrl { get; private set; }

    LanvatoServer(WebApplication app) => _app = app;

    /// <summary>Starts the service on 127.0.0.1 (port 0: any free port).</summary>
    public static async Task<LanvatoServer> Start(int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var server = new LanvatoServer(builder.Build());
        server.MapRoutes();
        await server._app.StartAsync();
        server.WebUrl = server._app.Urls.First() + "/";
        server.RestUrl = server._app.Urls.First() + Root.TrimEnd('/');
        return server;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    void MapRoutes()
    {
        _app.MapPost(Root + "activate/", (HttpContext context, JsonObject body) =>
        {
            if (string.IsNullOrEmpty((string)body["merchantCode"]) || string.IsNullOrEmpty((string)body["cashRegisterId"])) return Results.BadRequest();
            var cookie = Guid.NewGuid().ToString("N");
            _registers[cookie] = (string)body["cashRegisterId"];
            context.Response.Cookies.Append("LPOST_AUTH", cookie, new CookieOptions { Path = "/" });
            return Results.Json(new { authenticated = true, cashRegisterId = (string)body["cashRegisterId"] });
        });
        Register("session/get/", (register, body) =>
        {
            var id = Guid.NewGuid().ToString("N");
            _sessions[id] = new Session { Register = register, OrderId = Interlocked.Increment(ref _nextOrder) };
            return Results.Text(id); // the client keeps the body as the session id
        });
        Register("reader/event/", (register, body) =>
        {
            var session = _sessions.Values.FirstOrDefault(s => s.Register == register);
            return Results.Json(new { readerConnected = true, cardDetected = session != null, readerStatus = "CONNECTED",
                dialogName = session == null ? "READ_CARD" : session.State == "PAID" ? "WRITE_FINISHED" : "SHOW_ORDER" });
        });
        Register("product/all/", (register, body) =>
            Results.Json(Products.Select(p => new { refNumber = p.Ref, description = p.Description, articleNumber = p.Article, articleDescription = p.Description })));
        InSession("product/sale/", (session, body) =>
        {
            var product = Products.FirstOrDefault(p => p.Ref == (string)body["refNumber"]);
            if (product.Ref == null) return Error("Unknown product " + body["refNumber"]);
            session.Items.Add(new JsonObject
            {
                ["id"] = session.Items.Count + 1, ["type"] = "ProductSaleItem", ["state"] = "NEW", ["priceAtSale"] = product.Price, ["amount"] = 1,
                ["articleNumber"] = product.Article, ["articleDescription"] = product.Description,
                ["productSaleInfo"] = new JsonObject { ["complete"] = true, ["description"] = new JsonObject { ["refNumber"] = product.Ref, ["description"] = product.Description } },
            });
            return Order(session);
        });
        InSession("order/get/", (session, body) => Order(session));
        InSession("payment/start/", (session, body) =>
        {
            if (session.Items.Count == 0) return Error("Order is empty");
            session.State = "PAYMENT_STARTED";
            return Results.Json(new { amount = session.Amount / 100m });
        });
        InSession("payment/result/", (session, body) =>
        {
            if (session.State != "PAYMENT_STARTED") return Error("No payment started");
            // paid when the payment succeeded for the order's whole amount
            session.State = (bool)body["paymentSucceeded"] && (decimal)body["totalAmount"] == session.Amount / 100m ? "PAID" : "PAYMENT_FAILED";
            return Order(session);
        });
        Register("session/close/", (register, body) =>
            _sessions.TryRemove((string)body["sessionId"] ?? "", out _) ? Results.Json(new { successfullyClosed = true }) : Error("Unknown session"));
    }

    IResult Order(Session session) => Results.Json(new
    {
        orderId = session.OrderId, amount = session.Amount, state = session.State, empty = session.Items.Count == 0, items = session.Items,
    });

    static IResult Error(string message) => Results.Json(new { errorNumber = "UNKNOWN_ERROR", message }, statusCode: 500);

    void Register(string path, Func<string, JsonObject, IResult> handler) =>
        _app.MapPost(Root + path, async (HttpContext context) =>
        {
            if (!_registers.TryGetValue(context.Request.Cookies["LPOST_AUTH"] ?? "", out var register)) return Results.BadRequest();
            var text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            return handler(register, string.IsNullOrEmpty(text) ? new JsonObject() : JsonNode.Parse(text).AsObject());
        });

    void InSession(string path, Func<Session, JsonObject, IResult> handler) =>
        Register(path, (register, body) => _sessions.TryGetValue((string)body["sessionId"] ?? "", out var session) && session.Register == register
            ? handler(session, body) : Error("Unknown session"));
}
