// Stand-in for the back office (BOS) that 007's BosApiService and SyncWebApi and 005's WebApiClient call: device activation,
// the export feed of master data, uploaded tickets, and a kitchen screen's login, orders and their states. Written from those callers; its data comes from a JSON seed file (seed.json).
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace BackOffice;

public sealed partial class BackOfficeServer : IAsyncDisposable
{
    // The record types of the export feed (their numbers on the wire) and the key of each seed section.
    static readonly (string Section, int RecordType, string Key)[] Feed =
    [
        ("users", 1, "Id"), ("itemGroups", 3, "ItemGroupId"), ("itemSubGroups", 4, "ItemSubGroupId"), ("itemBrands", 5, "ItemBrandId"),
        ("itemTags", 6, "ItemTagId"), ("locations", 10, "Id"), ("devices", 22, "id"), ("vatGroups", 21, "VatGroupId"), ("currencies", 24, "CurrencyId"),
        ("priceLines", 28, "Id"), ("loyaltyCardSchemas", 35, "SchemaId"), ("ageGroups", 36, "Id"), ("items", 2, "ItemId"),
        ("paymentTypes", 37, "Id"), ("airports", 29, "Id"), ("flights", 30, "Id"),
    ];

    readonly WebApplication _app;
    readonly JsonObject _seed;
    readonly List<JsonObject> _exports = new();
    readonly ConcurrentDictionary<string, JsonObject> _devicesByToken = new();
    readonly ConcurrentDictionary<string, string> _tickets = new();
    readonly ConcurrentDictionary<Guid, bool> _reservedForRefund = new();
    // Kitchen orders the back office hands to kitchen screens (KitchenOrderDto as JSON: the kitchen lines of the sales tills
    // stored), and the states kitchen screens set on their lines.
    readonly List<JsonObject> _kitchenOrders = new();
    readonly ConcurrentDictionary<long, int> _kitchenLineStates = new(); // PosTicketOrderKitchenState numbers: 5 Preparing, 10 Done
    readonly ConcurrentDictionary<long, bool> _removedKitchenLines = new();

    public string Url { get; private set; }

    BackOfficeServer(WebApplication app, JsonObject seed)
    {
        _app = app;
        _seed = seed;
        foreach (var (section, recordType, key) in Feed)
        {
            foreach (var record in (_seed[section] as JsonArray ?? []).OfType<JsonObject>())
            {
                _exports.Add(new JsonObject
                {
                    ["Id"] = (long)_exports.Count + 1, ["RecordType"] = recordType,
                    ["RecordKey"] = record[key]?.GetValue<long>() ?? 0, ["RecordData"] = (section == "devices" ? DeviceRecord(record) : record).ToJsonString(),
                });
            }
        }
    }

    /// <summary>Starts the back office on 127.0.0.1 (port 0: any free port) and returns it; Url is its base address.</summary>
    public static async Task<BackOfficeServer> Start(int port = 0, string seedFile = null)
    {
        seedFile ??= Path.Combine(AppContext.BaseDirectory, "seed.json");
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var server = new BackOfficeServer(builder.Build(), JsonNode.Parse(File.ReadAllText(seedFile)).AsObject());
        server.MapRoutes();
        server.MapKitchenScreenRoutes();
        server.MapLoyaltyAndInvoiceRoutes();
        server.MapParkedOrderRoutes();
        server.MapDatabaseUploadRoutes();
        await server._app.StartAsync();
        server.Url = server._app.Urls.First() + "/";
        return server;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    void MapRoutes()
    {
        _app.MapGet("/service/isalive", () => Results.Json(true));
        foreach (var api in new[] { "", "/api" }) // the tills call the routes as they are, the kitchen screen under /api
        {
        _app.MapGet(api + "/DeviceActivations/activate/{code}", (string code) => Activate(code));
        _app.MapGet(api + "/fenritixexports/GetUpdates", (HttpRequest request, long idFrom) =>
            Authorized(request, () => Results.Json(After(idFrom).ToList())));
        _app.MapGet(api + "/fenritixexports/GetUpdatesPaged", (HttpRequest request, long idFrom, int pageSize) => Authorized(request, () =>
        {
            var after = After(idFrom).ToList();
            var page = pageSize > 0 ? after.Take(pageSize).ToList() : after;
            return Results.Json(new JsonObject
            {
                ["TotalCount"] = _exports.Count, ["RemainingCount"] = after.Count - page.Count,
                ["Items"] = new JsonArray(page.Select(x => x.DeepClone()).ToArray()),
            });
        }));
        }
        _app.MapPost("/PosTicket/store2", (HttpRequest request, JsonElement body) => Authorized(request, () =>
        {
            // The till posts its ticket serialized as a JSON string; the ticket is found again by its transaction identifier.
            var json = body.ValueKind == JsonValueKind.String ? body.GetString() : body.GetRawText();
            var ticket = JsonNode.Parse(json).AsObject();
            _tickets[TransactionIdentifier(ticket, _devicesByToken[request.Headers["ApiToken"].ToString()])] = json;
            AddKitchenOrder(ticket);
            return Results.Json(new { Success = true });
        }));
        _app.MapGet("/PosTicket/GetPosTicketsForRefund", (HttpRequest request, string transactionIdentifier) => Authorized(request, () =>
            Results.Text("[" + (_tickets.TryGetValue(transactionIdentifier, out var json) ? json : "") + "]", "application/json")));
        // The sales a refund can take back: the sale that an uploaded ticket carries, serialized, by the ticket's transaction identifier.
        _app.MapGet("/PosOrders/{transactionIdentifier}/refund", (HttpRequest request, string transactionIdentifier) => Authorized(request, () =>
            Results.Json(_tickets.TryGetValue(transactionIdentifier, out var json)
                ? Objects(JsonNode.Parse(json)).Where(o => Kind(o, "PosTicketSale")).Select(o => o["Sale"]?.ToJsonString()).ToList()
                : [])));
        // A stored sale is reserved once for its refund (0 Success); a second reservation is refused (5 AlreadyReserved), an unknown sale is 2 NotFound.
        _app.MapPost("/PosOrders/{guid}/reserve", (HttpRequest request, Guid guid) => Authorized(request, () =>
            Results.Json(new { ReservationStatus = !Tickets().Any(t => (Guid?)t["Guid"] == guid) ? 2 : _reservedForRefund.TryAdd(guid, true) ? 0 : 5 })));
        // The balance of a device's shift, from the tickets it uploaded in that shift: sales, payments by kind.
        _app.MapGet("/cashcount", (HttpRequest request, int userId, int deviceId, int deviceShiftId) => Authorized(request, () =>
        {
            var tickets = Tickets().Where(t => ((int?)t["DeviceId"] ?? 0) == deviceId && ((int?)t["ShiftId"] ?? 0) == deviceShiftId && (Is(t["TicketTypeEnum"], 5, "Sale") || Is(t["TicketTypeEnum"], 8, "Refund"))).ToList();
            var payments = tickets.SelectMany(Objects).ToList();
            decimal Sum(string kind) => payments.Where(o => Kind(o, kind) && (bool?)o["Successful"] != false).Sum(o => (decimal?)o["Amount"] ?? 0);
            return Results.Json(new
            {
                ShiftId = deviceShiftId, TransactionCount = tickets.Count, TotalCashPayments = Sum("PosTicketCashPayment"), TotalEftPayments = Sum("PosTicketEftPayment"),
                CashPaymentCount = payments.Count(o => Kind(o, "PosTicketCashPayment")), EftPaymentCount = payments.Count(o => Kind(o, "PosTicketEftPayment")),
                Total = Sum("PosTicketCashPayment") + Sum("PosTicketEftPayment"), RefundCount = tickets.Count(t => Is(t["TicketTypeEnum"], 8, "Refund")),
            });
        }));
    }

    void MapKitchenScreenRoutes()
    {
        _app.MapPost("/api/kitchenscreens/login", (HttpRequest request, JsonObject body) => Authorized(request, () =>
        {
            var user = (_seed["users"] as JsonArray ?? []).OfType<JsonObject>().FirstOrDefault(u => (string)u["PinCode"] == (string)body["UserPin"]);
            return user == null ? Results.NotFound() : Results.Json(new { UserNumber = user["Number"].ToString(), UserName = (string)user["Name"] });
        }));
        _app.MapGet("/api/kitchenscreens/orders", (HttpRequest request) => Authorized(request, () =>
        {
            lock (_kitchenOrders)
            {
                var orders = _kitchenOrders.Select(o => o.DeepClone().AsObject()).ToList();
                foreach (var line in orders.SelectMany(o => o["OrderLines"].AsArray().OfType<JsonObject>()))
                    if (_kitchenLineStates.TryGetValue((long)line["Id"], out var state))
                        line["State"] = state;
                // an order is handed out while it has a line that is neither removed nor finished
                return Results.Json(orders.Where(o => o["OrderLines"].AsArray().Any(l => !_removedKitchenLines.ContainsKey((long)l["Id"]) && (int)l["State"] != 10)).ToList());
            }
        }));
        foreach (var (action, state) in new[] { ("start", 5), ("finish", 10) })
            _app.MapPut("/api/kitchenscreens/orders/" + action, (HttpRequest request, JsonObject body) => Authorized(request, () =>
            {
                foreach (var line in body["Lines"].AsArray())
                    _kitchenLineStates[(long)line["LineId"]] = state;
                return Results.Ok();
            }));
        _app.MapPut("/api/kitchenscreens/orders/remove", (HttpRequest request, JsonObject body) => Authorized(request, () =>
        {
            foreach (var id in body["LineIds"].AsArray())
                _removedKitchenLines[(long)id] = true;
            return Results.Ok();
        }));
        // The device gives up its token: it must be activated again.
        _app.MapPut("/api/kitchenscreens/deactivate", (HttpRequest request) => Authorized(request, () =>
        {
            _devicesByToken.TryRemove(request.Headers["ApiToken"].ToString(), out var device);
            lock (device) device.Remove("apiToken");
            return Results.Ok();
        }));
    }

    // Parked sales: an uploaded ticket of type ParkedSale (154) holds a sale that another till of the location can restore.
    void MapParkedOrderRoutes()
    {
        IEnumerable<JsonObject> ParkedSales() => Tickets()
            .Where(ticket => ticket["TicketTypeEnum"]?.ToString() is "154" or "ParkedSale")
            .Select(ticket => Objects(ticket).Select(o => o["Sale"] as JsonObject).First(sale => sale != null));
        _app.MapGet("/PosOrders/parked2", (HttpRequest request, int locationId) => Authorized(request, () => Results.Json(ParkedSales()
            .Where(sale => sale["LocationId"]?.GetValue<int>() == locationId)
            .Select(sale => new JsonObject
            {
                ["SaleGuid"] = sale["Guid"]?.DeepClone(), ["Amount"] = (sale["SaleLines"] as JsonArray)?.OfType<JsonObject>().Sum(line => (decimal?)line["Amount"] ?? 0) ?? 0, ["Remark"] = sale["Remark"]?.DeepClone(),
                ["FirstItemName"] = (sale["SaleLines"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault()?["ItemDescription"]?.DeepClone(),
            }).ToList())));
        _app.MapGet("/PosOrders/{guid}/restore", (HttpRequest request, Guid guid) => Authorized(request, () =>
            ParkedSales().FirstOrDefault(sale => sale["Guid"]?.GetValue<Guid>() == guid) is { } sale ? Results.Json(sale.ToJsonString()) : Results.NotFound()));
    }

    // A stored sale's lines for the kitchen (its PosTicketItemSale objects sent to the kitchen screen and not returned, as the till
    // sends them) become an order for the kitchen screens; a sale without any makes none.
    void AddKitchenOrder(JsonObject ticket)
    {
        var items = Objects(ticket).Where(o => Kind(o, "PosTicketItemSale") && (bool?)o["SendToKitchenScreen"] == true && (bool?)o["Returned"] != true).ToList();
        if (items.Count == 0) return;
        lock (_kitchenOrders)
        {
            var orderId = _kitchenOrders.Count + 1;
            _kitchenOrders.Add(new JsonObject
            {
                ["OrderId"] = orderId, ["OrderNumber"] = ticket["TicketNumber"]?.ToString(), ["OrderState"] = 1,
                ["SaleGuid"] = ticket["Guid"]?.DeepClone(), ["Remark"] = ticket["Remark"]?.DeepClone(), ["Created"] = ticket["Created"]?.DeepClone() ?? DateTime.UtcNow,
                ["OrderLines"] = new JsonArray(items.Select((item, i) => (JsonNode)new JsonObject
                {
                    ["Id"] = (long)(orderId * 1000 + i + 1), ["LineGuid"] = item["Guid"]?.DeepClone() ?? Guid.Empty.ToString(), ["ItemDescription"] = item["Description"]?.DeepClone(),
                    ["Qty"] = item["Qty"]?.DeepClone(), ["State"] = 0,
                }).ToArray()),
            });
        }
    }

    // an enum value as the till serializes it: its number or its name
    static bool Is(JsonNode value, int number, string name) => value?.ToString() is { } text && (text == number.ToString() || text == name);

    // the objects a ticket carries (its lines, payments, the sale, ...)
    static IEnumerable<JsonObject> Objects(JsonNode ticket) => (ticket["Objects"] as JsonArray ?? []).OfType<JsonObject>();

    // a ticket object of the given class, as its type name says
    static bool Kind(JsonObject o, string className) => o["$type"]?.ToString().Split(',')[0].EndsWith("." + className) == true;

    IEnumerable<JsonObject> Tickets() => _tickets.Values.Select(json => JsonNode.Parse(json).AsObject());

    IEnumerable<JsonObject> After(long idFrom) => _exports.Where(x => x["Id"].GetValue<long>() > idFrom);

    // Every call but the activation carries the token that the activation gave the device.
    IResult Authorized(HttpRequest request, Func<IResult> answer) =>
        _devicesByToken.ContainsKey(request.Headers["ApiToken"].ToString()) ? answer() : Results.Unauthorized();

    IResult Activate(string code)
    {
        var device = (_seed["devices"] as JsonArray ?? []).OfType<JsonObject>()
            .FirstOrDefault(d => (string)d["activationCode"] == code);
        if (device == null)
        {
            return Results.Json(new { ErrorMessage = $"Activation code {code} is not known." }, statusCode: 404);
        }

        lock (device)
        {
            if (device["apiToken"] != null)
            {
                return Results.Json(new { ErrorMessage = $"Activation code {code} was already used." }, statusCode: 409);
            }

            device["apiToken"] = Guid.NewGuid().ToString("N");
        }

        var token = (string)device["apiToken"];
        _devicesByToken[token] = device;
        var company = _seed["company"].AsObject();
        var location = LocationOf(device);
        return Results.Json(new JsonObject
        {
            ["ApiToken"] = token, ["IsEnabled"] = true,
            ["CompanyId"] = company["id"]?.DeepClone(), ["CompanyName"] = company["name"]?.DeepClone(),
            ["CountryISOCode"] = company["countryISOCode"]?.DeepClone(), ["MobileDbPassword"] = company["mobileDbPassword"]?.DeepClone(),
            ["DeviceId"] = device["id"]?.DeepClone(), ["DeviceName"] = device["name"]?.DeepClone(), ["DeviceNumber"] = device["number"]?.DeepClone(),
            ["DefaultUserId"] = device["defaultUserId"]?.DeepClone(), ["Guid"] = Guid.NewGuid(),
            // a kitchen screen in local-server mode works with its proxy (master) till
            ["ProxyDeviceId"] = device["proxyDeviceId"]?.DeepClone(),
            ["ProxyDeviceIp"] = (_seed["devices"] as JsonArray).OfType<JsonObject>().FirstOrDefault(d => d["id"]?.ToString() == device["proxyDeviceId"]?.ToString())?["ipAddress"]?.DeepClone(),
            ["LocationId"] = location["Id"]?.DeepClone(), ["LocationName"] = location["Name"]?.DeepClone(),
            // the device's card terminal: its EFT providers, and the parameters its pin pad opens the terminal with (TID)
            ["EftProviders"] = device["eftProviders"]?.DeepClone(), ["TID"] = device["tid"]?.DeepClone(),
            ["CompanySettings"] = Settings(company, device),
        });
    }

    // A device as the feed serves it, in the fields of the POS's Device: the seed's device without its activation code, enabled,
    // with its location and the settings it gets at activation (those a device holds itself, such as PrintMerchantCopyMode, on it too).
    JsonObject DeviceRecord(JsonObject device)
    {
        var settings = Settings(_seed["company"].AsObject(), device);
        var record = settings.DeepClone().AsObject();
        foreach (var (name, value) in device.Where(p => p.Key is not ("activationCode" or "settings")))
            record[name] = value?.DeepClone();
        record["IsEnabled"] = true;
        record["CompanySettings"] = settings;
        record["Location"] = LocationOf(device).DeepClone();
        return record;
    }

    JsonObject LocationOf(JsonObject device) => (_seed["locations"] as JsonArray).OfType<JsonObject>().First(l => (int)l["Id"] == (int)device["locationId"]);

    // The company's settings as one device gets them: the device's own "settings" (an airport code, ...) over the company's.
    static JsonObject Settings(JsonObject company, JsonObject device)
    {
        var settings = company["settings"]?.DeepClone().AsObject() ?? new JsonObject();
        foreach (var (name, value) in device["settings"] as JsonObject ?? []) settings[name] = value?.DeepClone();
        return settings;
    }

    // The customers a till searches (SearchCustomerViewModel) by a part of their name, number or e-mail; and a till's database
    // sent for support (UploadDatabaseViewModel): its chunks, in order, appended to the file of that name in UploadFolder.
    public string UploadFolder { get; } = Path.Combine(Path.GetTempPath(), "backoffice-uploads-" + Guid.NewGuid().ToString("N"));

    void MapDatabaseUploadRoutes()
    {
        _app.MapPost("/customers/search", (HttpRequest request, JsonObject query) => Authorized(request, () =>
        {
            var term = (string)query["SearchTerm"] ?? "";
            return Results.Json((_seed["customers"] as JsonArray ?? []).OfType<JsonObject>()
                .Where(c => new[] { "Name", "Number", "Email" }.Any(f => c[f]?.ToString().Contains(term, StringComparison.OrdinalIgnoreCase) == true)).ToList());
        }));
        _app.MapPost("/api/mobile/uploadMobileDatabase", async (HttpRequest request, string fileName) =>
        {
            if (!_devicesByToken.ContainsKey(request.Headers["ApiToken"].ToString()))
            {
                return Results.Unauthorized();
            }
            Directory.CreateDirectory(UploadFolder);
            await using (var file = new FileStream(Path.Combine(UploadFolder, Path.GetFileName(fileName)), FileMode.Append))
            {
                await request.Body.CopyToAsync(file);
            }
            return Results.Ok();
        });
    }

    // As the POS names a transaction: company_location number_device number_ticket number (the device that uploaded it).
    static string TransactionIdentifier(JsonObject ticket, JsonObject device) =>
        $"{ticket["CompanyId"]}_{ticket["LocationNumber"]}_{device["number"]}_{ticket["TicketNumber"]}";
}
