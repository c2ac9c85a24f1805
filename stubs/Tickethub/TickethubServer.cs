// Stand-in for the Tickethub ticketing server that 007's TickethubWebservice calls (TickethubCapacityService,
// TickethubOnlineOrderService, TickethubOfflineOrderService): bearer login, timeslots and their capacity, bookings
// (reserve, edit, confirm with ticket barcodes, cancel, refund, rebook), barcode ranges, sales orders and resellers.
// Written from those callers; its data comes from a JSON seed file (tickethub-seed.json) and what the tills send.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Tickethub;

public sealed class TickethubServer : IAsyncDisposable
{
    // The numbers of Tickethub's enums on the wire (Lantetec.Domain.Ticketing).
    const int Reserved = 0, NoCapacity = 2, TimeSlotNotExists = 3; // ReservationInfoStatus
    const int Succeed = 0, AlreadyConfirmed = 1, Cancelled = 3, NotExists = 5; // ConfirmationResultStatus
    const int OrderClosed = 2; // SalesOrderOrderStatus

    static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null };
    readonly WebApplication _app;
    readonly JsonObject _seed;
    readonly ConcurrentDictionary<string, bool> _tokens = new();
    readonly Dictionary<int, Booking> _bookings = new();
    readonly object _lock = new();
    long _nextBarcode = 7000000100000;

    public string Url { get; private set; }

    // A booking's lines (timeslot, product, ticket category, quantity); its capacity counts while it is reserved or confirmed.
    sealed class Booking
    {
        public string State = "Reserved"; // Reserved, Confirmed, Cancelled, Refunded
        public List<(int Timeslot, int Product, int Category, int Qty)> Lines = new();
        public bool Holds => State is "Reserved" or "Confirmed";
    }

    TickethubServer(WebApplication app, JsonObject seed)
    {
        _app = app;
        _seed = seed;
        // the bookings of the seed's sales orders are confirmed already
        foreach (var order in Orders().Where(o => o["ReservationBookingId"] is not null))
        {
            _bookings[(int)order["ReservationBookingId"]] = new Booking
            {
                State = "Confirmed",
                Lines = order["SalesOrderLines"].AsArray().Where(l => l["TimeSlotId"] is not null)
                    .Select(l => ((int)l["TimeSlotId"], (int)l["ProductId"], (int?)l["TicketCategoryId"] ?? 0, (int)l["Qty"])).ToList()
            };
        }
    }

    /// <summary>Starts Tickethub on 127.0.0.1 (port 0: any free port) and returns it; Url is its base address.</summary>
    public static async Task<TickethubServer> Start(int port = 0, string seedFile = null)
    {
        seedFile ??= Path.Combine(AppContext.BaseDirectory, "tickethub-seed.json");
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var server = new TickethubServer(builder.Build(), JsonNode.Parse(File.ReadAllText(seedFile)).AsObject());
        server.MapRoutes();
        await server._app.StartAsync();
        server.Url = server._app.Urls.First();
        return server;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    IEnumerable<JsonObject> Section(string name) => (_seed[name] as JsonArray ?? []).OfType<JsonObject>();
    IEnumerable<JsonObject> Orders() => Section("salesOrders");
    JsonObject Timeslot(int id) => Section("timeslots").FirstOrDefault(t => (int)t["TimeslotId"] == id);

    int Available(int timeslotId, Booking except = null) =>
        (int)Timeslot(timeslotId)["TotalCapacity"] - _bookings.Values.Where(b => b.Holds && b != except).SelectMany(b => b.Lines).Where(l => l.Timeslot == timeslotId).Sum(l => l.Qty);

    static IResult Ok(object value) => Results.Json(value, Json);

    void MapRoutes()
    {
        _app.MapPost("/authentication/login", (JsonObject body) =>
        {
            var user = (string)body["UserName"];
            if (!(_seed["users"] as JsonArray ?? []).Any(u => (string)u == user) || (string)body["Password"] != user)
                return Results.Unauthorized();
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = true;
            return Ok(new { Token = token, ExpirationTime = 3600 });
        });
        Get("/timeslot", r =>
        {
            var (product, from, to) = (int.Parse(r.Query["productId"]), DateTime.Parse(r.Query["from"]), DateTime.Parse(r.Query["to"]).AddDays(1));
            return Ok(Section("timeslots").Where(t => (int)t["ProductId"] == product && (DateTime)t["StartTime"] >= from && (DateTime)t["StartTime"] < to)
                .Select(t => new
                {
                    TimeslotId = (int)t["TimeslotId"], StartTime = (DateTime)t["StartTime"], TotalCapacity = (int)t["TotalCapacity"],
                    AvailableCapacity = Available((int)t["TimeslotId"]), IsForOpenTicket = (bool)t["IsForOpenTicket"]
                }).ToList());
        });
        Post("/reservation/createbooking", (r, body) => Book(new Booking(), body, null));
        Post("/reservation/editbooking", (r, body) =>
            _bookings.TryGetValue(int.Parse(r.Query["bookingId"]), out var booking) && booking.State == "Reserved" ? Book(booking, body, int.Parse(r.Query["bookingId"])) : Results.NotFound());
        Get("/reservation/confirmbooking", r =>
        {
            var id = int.Parse(r.Query["bookingId"]);
            if (!_bookings.TryGetValue(id, out var booking)) return Ok(new { BookingId = id, ConfirmationResultStatus = NotExists });
            if (booking.State != "Reserved") return Ok(new { BookingId = id, ConfirmationResultStatus = booking.State == "Confirmed" ? AlreadyConfirmed : Cancelled });
            booking.State = "Confirmed";
            return Ok(new
            {
                BookingId = id, ConfirmationResultStatus = Succeed,
                Lines = booking.Lines.GroupBy(l => (l.Timeslot, l.Product)).Select(g => new
                {
                    Status = Reserved, TimeSlotId = g.Key.Timeslot, ProductId = g.Key.Product, Quantity = g.Sum(l => l.Qty),
                    TicketBarcodes = g.SelectMany(l => Enumerable.Range(0, l.Qty).Select(_ => new { Barcode = (_nextBarcode++).ToString(), TicketCategoryId = l.Category })).ToList()
                }).ToList()
            });
        });
        Post("/reservation/cancelBooking", (r, body) => Release((int)body["BookingId"], "Reserved", "Cancelled"));
        Get("/reservation/refund", r => Release(int.Parse(r.Query["bookingId"]), "Confirmed", "Refunded"));
        Post("/reservation/rebook", (r, body) =>
        {
            var id = (int)body["BookingId"];
            if (!_bookings.TryGetValue(id, out var booking) || booking.State != "Confirmed") return Results.Json(new { BookingId = id, RebookingResultStatus = 1, Message = "Booking not found" }, Json, statusCode: 400);
            foreach (var change in body["RebookingRequestLines"].AsArray())
            {
                var (from, to) = ((int)change["OriginalTimeslotId"], (int)change["NewTimeslotId"]);
                var moved = booking.Lines.Where(l => l.Timeslot == from).ToList();
                if (Timeslot(to) == null || !moved.Any() || Available(to) < moved.Sum(l => l.Qty))
                    return Results.Json(new { BookingId = id, RebookingResultStatus = 2, Message = $"Timeslot {to} cannot take the booking" }, Json, statusCode: 400);
                booking.Lines = booking.Lines.Select(l => l.Timeslot == from ? (to, l.Product, l.Category, l.Qty) : l).ToList();
                foreach (var line in Orders().Where(o => (int?)o["ReservationBookingId"] == id).SelectMany(o => o["SalesOrderLines"].AsArray()).Where(l => (int?)l["TimeSlotId"] == from))
                {
                    line["TimeSlotId"] = to;
                    line["Timeslot"] = new JsonObject { ["TimeslotId"] = to, ["StartTime"] = Timeslot(to)["StartTime"].DeepClone() };
                }
            }
            return Ok(new { BookingId = id, RebookingResultStatus = 0, Message = "Rebooked" });
        });
        Post("/ticketBarcode/GetTicketBarcodeRanges", (r, body) =>
            Ok(Section("barcodeRanges").Where(x => body.AsArray().Any(c => (int)c == (int)x["AttractionCode"])).ToList()));
        Get("/SalesOrder/GetByBarcode", r =>
            Orders().FirstOrDefault(o => Matches(o, r.Query["barcode"], false)) is { } order ? Ok(order) : Results.NotFound());
        Get("/SalesOrder/GetSalesOrders", r => Ok(Orders().Where(o => Matches(o, r.Query["searchString"], true)).ToList()));
        Post("/SalesOrder/UpdateOrderLineQuantities", (r, body) =>
        {
            var order = Orders().FirstOrDefault(o => (int)o["SalesOrderId"] == (int)body["SalesOrderId"]);
            if (order == null || (int)order["OrderStatus"] == OrderClosed) return Results.BadRequest();
            foreach (var change in body["Lines"].AsArray())
            {
                var line = order["SalesOrderLines"].AsArray().First(l => (int)l["OrderLine"] == (int)change["OrderLine"]);
                line["Qty"] = (int)change["Qty"];
                line["LineAmount"] = (int)change["Qty"] * (decimal)line["UnitAmount"];
            }
            var total = order["SalesOrderLines"].AsArray().Sum(l => (decimal)l["LineAmount"]);
            order["TotalPaidAmount"] = (decimal)body["TotalPaidAmount"];
            order["TotalOrderAmount"] = total;
            order["OpenAmount"] = total - (decimal)body["TotalPaidAmount"];
            if ((decimal)order["OpenAmount"] <= 0) order["OrderStatus"] = OrderClosed; // paid and handed over: its tickets are used
            return Ok(true);
        });
        Get("/reseller/GetResellersBy", r => Ok(Section("resellers").Where(x => x["AdministrationId"].ToString() == r.Query["administrationId"]
            && ((string)x["Name"]).Contains(r.Query["name"], StringComparison.OrdinalIgnoreCase)).ToList()));
        Get("/reseller/GetResellerAssortment", r => _seed["assortments"]?[r.Query["resellerId"].ToString()] is JsonObject assortment ? Ok(assortment) : Results.NotFound());
    }

    // An order is found by its barcode or one of its ticket barcodes; a search also finds it by reference or customer name.
    static bool Matches(JsonObject order, string term, bool search) =>
        !string.IsNullOrEmpty(term) && ((string)order["OrderBarcode"] == term
            || order["SalesOrderLines"].AsArray().SelectMany(l => l["TicketBarcodes"]?.AsArray() ?? []).Any(b => (string)b["TicketBarcode1"] == term)
            || search && ((string)order["OrderReference"] == term || ((string)order["CustomerName"] ?? "").Contains(term, StringComparison.OrdinalIgnoreCase)));

    // Reserves the requested quantities when every timeslot has room; else nothing is kept and the full timeslots say so.
    IResult Book(Booking booking, JsonNode body, int? id)
    {
        var requests = body.AsArray().Select(b => (Timeslot: (int)b["TimeslotId"], Product: (int)b["ProductId"], Qty: (int)b["Quantity"], Lines: b["Lines"].AsArray())).ToList();
        var infos = requests.Select(q => new
        {
            Status = Timeslot(q.Timeslot) == null ? TimeSlotNotExists : Available(q.Timeslot, booking) < requests.Where(x => x.Timeslot == q.Timeslot).Sum(x => x.Qty) ? NoCapacity : Reserved,
            TimeSlotId = q.Timeslot, Quantity = q.Qty, ProductId = q.Product
        }).ToList();
        if (infos.Any(i => i.Status != Reserved)) return Ok(new { BookingId = 0, ReservationsInfos = infos });
        booking.Lines = requests.SelectMany(q => q.Lines.Select(l => (q.Timeslot, q.Product, (int)l["TicketCategoryId"], (int)l["Quantity"]))).ToList();
        id ??= _bookings.Keys.DefaultIfEmpty(100).Max() + 1;
        _bookings[id.Value] = booking;
        return Ok(new { BookingId = id, ReservationsInfos = infos });
    }

    IResult Release(int id, string from, string to)
    {
        if (!_bookings.TryGetValue(id, out var booking) || booking.State != from) return Results.BadRequest();
        booking.State = to;
        return Ok(true);
    }

    void Get(string path, Func<HttpRequest, IResult> handler) =>
        _app.MapGet(path, (HttpRequest request) => Authorized(request, () => handler(request)));

    void Post(string path, Func<HttpRequest, JsonNode, IResult> handler) =>
        _app.MapPost(path, (HttpRequest request, JsonNode body) => Authorized(request, () => handler(request, body)));

    IResult Authorized(HttpRequest request, Func<IResult> handler)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ") || !_tokens.ContainsKey(header[7..])) return Results.Unauthorized();
        lock (_lock) return handler();
    }
}
