// Stand-in for the Srv4Pos service of a Swedish control unit (kontrollenhet) that 007's Srv4PosFiscalService calls, written
// from that caller: POST /transactions with the api key, a transaction header (1 sale, 2 copy, 3 return; company, shop, POS,
// cash register) and the receipt data as JSON. Each record goes into the cash register's journal; the answer carries its
// journal id and a control code, an HMAC over the organisation number, cash register, date, ticket, record type, amounts and
// VAT with the unit's own secret. A copy is refused unless its sale is in the journal. State lives in memory.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Srv4Pos;

public sealed class Srv4PosServer : IAsyncDisposable
{
    static readonly string[] RecordTypes = ["", "normal", "kopia", "retur"];

    readonly WebApplication _app;
    readonly string _apiKey, _organizationNumber;
    readonly byte[] _secret = RandomNumberGenerator.GetBytes(32);
    readonly ConcurrentDictionary<string, List<JsonObject>> _journals = new();

    /// <summary>The control unit's serial number.</summary>
    public string SerialNumber { get; } = "CU" + Convert.ToHexString(RandomNumberGenerator.GetBytes(6));

    public string Url { get; private set; }

    /// <summary>The records of a cash register's journal, in order.</summary>
    public IReadOnlyList<JsonObject> Journal(string cashRegisterId) => _journals.GetValueOrDefault(cashRegisterId) ?? [];

    Srv4PosServer(WebApplication app, string apiKey, string organizationNumber)
    {
        _app = app;
        _apiKey = apiKey;
        _organizationNumber = organizationNumber;
    }

    /// <summary>Starts the service on 127.0.0.1 (port 0: any free port) for the api key and the organisation it signs for; Url is its base address.</summary>
    public static async Task<Srv4PosServer> Start(int port, string apiKey, string organizationNumber)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var server = new Srv4PosServer(builder.Build(), apiKey, organizationNumber);
        server._app.MapPost("/transactions", server.Register);
        await server._app.StartAsync();
        server.Url = server._app.Urls.First() + "/";
        return server;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    async Task<IResult> Register(HttpRequest request)
    {
        if (request.Headers["ApiKey"] != _apiKey)
        {
            return Results.Text("unknown api key", statusCode: 401);
        }
        var body = (await JsonNode.ParseAsync(request.Body))?.AsObject();
        var header = body?["transactionHeader"];
        var type = (int?)header?["TransactionHeaderType"] ?? 0;
        var cashRegister = (string)header?["CashRegisterId"];
        JsonObject data;
        try
        {
            data = JsonNode.Parse((string)body?["jsonData"] ?? "")?.AsObject();
        }
        catch (System.Text.Json.JsonException)
        {
            data = null;
        }
        if (type is < 1 or > 3 || string.IsNullOrEmpty(cashRegister) || data == null)
        {
            return Results.Text("a record needs its type (1-3), cash register and receipt data", statusCode: 400);
        }
        var ticket = (int)data["ticketNumber"];
        var amount = type == 3 ? (decimal)data["returnAmount"] : (decimal)data["salesAmount"];
        var journal = _journals.GetOrAdd(cashRegister, _ => new List<JsonObject>());
        lock (journal)
        {
            if (type == 2 && !journal.Any(r => (int)r["type"] == 1 && (int)r["ticketNumber"] == ticket))
            {
                return Results.Text($"no sale {ticket} in the journal of {cashRegister} to copy", statusCode: 400);
            }
            var vat = string.Join(";", Enumerable.Range(1, 4).Select(i => $"{data[$"vatRate{i}"]}:{data[$"vatAmount{i}"]}"));
            var signed = $"{_organizationNumber};{cashRegister};{(DateTime)data["date"]:yyyyMMddHHmm};{ticket};{RecordTypes[type]};" +
                         $"{amount.ToString("0.00", CultureInfo.InvariantCulture)};{vat}";
            var code = Convert.ToHexString(HMACSHA1.HashData(_secret, Encoding.UTF8.GetBytes(signed)));
            var record = new JsonObject { ["journalId"] = journal.Count + 1, ["type"] = type, ["ticketNumber"] = ticket, ["signed"] = signed, ["controlCode"] = code };
            journal.Add(record);
            return Results.Json(new JsonObject
            {
                ["Success"] = true, ["FiscalJournalId"] = journal.Count, ["ControlCode"] = string.Join("-", code.Chunk(8).Select(c => new string(c))),
                ["ControlUnitSerialNumber"] = SerialNumber, ["OrganizationNumber"] = _organizationNumber,
            });
        }
    }
}
