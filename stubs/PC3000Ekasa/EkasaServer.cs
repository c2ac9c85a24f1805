// Stand-in for the PC3000 eKasa local service (the Slovak fiscal module beside the till) that 007's PC3000FiscalService calls,
// written from that caller: the merchant comes from the identification data uploaded with the authorization data; documents
// (receipts, invoices) are checked against their entries, numbered and registered with a UID, PKP and OKP computed from their
// content; cash deposits and withdrawals likewise; print requests go to the printer's paper (Printed). State lives in memory.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace PC3000Ekasa;

public sealed class EkasaServer : IAsyncDisposable
{
    public const int DefaultPort = 13083;

    readonly WebApplication _app;
    readonly object _lock = new();
    JsonObject _merchant;
    int _sequence;
    readonly List<JsonObject> _documents = new();

    /// <summary>What was printed on the receipt printer, one entry a print.</summary>
    public List<string> Printed { get; } = new();

    public string Url { get; private set; }

    EkasaServer(WebApplication app) => _app = app;

    /// <summary>Starts the service on 127.0.0.1 (port 0: any free port); Url is its base address.</summary>
    public static async Task<EkasaServer> Start(int port = DefaultPort)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var server = new EkasaServer(builder.Build());
        server.MapRoutes();
        await server._app.StartAsync();
        server.Url = server._app.Urls.First() + "/";
        return server;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    static async Task<JsonObject> Body(HttpRequest request) => (await JsonNode.ParseAsync(request.Body))?.AsObject() ?? new JsonObject();

    static string Date(DateTime date) => date.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);

    void MapRoutes()
    {
        _app.MapPost("/api/merchant/get", () => _merchant == null
            ? Results.Json(new JsonObject { ["errorMessage"] = "no merchant: upload the authorization data first" })
            : Results.Json(new JsonObject { ["merchant"] = _merchant.DeepClone() }));
        _app.MapPost("/api/merchant/store", async (HttpRequest request) =>
        {
            var body = await Body(request);
            XElement identity;
            try
            {
                identity = XElement.Parse((string)body["identificationData"] ?? "");
            }
            catch (System.Xml.XmlException e)
            {
                return Results.Json(new JsonObject { ["errorMessage"] = "identification data is no XML: " + e.Message });
            }
            string Field(string name) => identity.DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value;
            // The authentication data and key store password need only be non-empty: neither is
            // opened or checked, so any password passes, where the real service must open the key
            // store with it.
            if (string.IsNullOrEmpty((string)body["authenticationData"]) || string.IsNullOrEmpty((string)body["keyStorePassword"])
                || Field("Dic") == null || Field("CashRegisterCode") == null)
            {
                return Results.Json(new JsonObject { ["errorMessage"] = "authentication data, key store password, DIC and cash register code are required" });
            }
            lock (_lock)
            {
                _merchant = new JsonObject
                {
                    ["id"] = 1, ["corporateFullName"] = Field("CorporateBodyFullName"), ["ico"] = Field("Ico"), ["dic"] = Field("Dic"),
                    ["icDph"] = Field("IcDph"), ["cashRegisterCode"] = Field("CashRegisterCode"),
                };
                return Results.Json(new JsonObject { ["merchant"] = _merchant.DeepClone() });
            }
        });
        _app.MapPost("/api/document/store", async (HttpRequest request) => StoreDocument(await Body(request)));
        _app.MapPost("/api/cash", async (HttpRequest request) => Cash(await Body(request)));
        _app.MapPost("/api/print", async (HttpRequest request) =>
        {
            var text = (string)(await Body(request))["printData"];
            lock (_lock)
            {
                text ??= _documents.Count > 0 ? Receipt(_documents[^1]) : null; // no text: the last document again
                if (text == null)
                {
                    return Results.Json(new JsonObject { ["errorMessage"] = "nothing to print" });
                }
                // No printer is reached: the text is only kept in Printed, and rawData hands it
                // back Base64-encoded, where the real service prints it on the receipt printer's
                // paper.
                Printed.Add(text);
                return Results.Json(new JsonObject { ["rawData"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) });
            }
        });
    }

    IResult StoreDocument(JsonObject request)
    {
        var type = (string)request["type"];
        var amount = (decimal?)request["amount"] ?? 0m;
        var entries = (request["documentEntries"] as JsonArray ?? []).OfType<JsonObject>().ToList();
        string error = null;
        if (_merchant == null)
        {
            error = "no merchant: upload the authorization data first";
        }
        else if (type == "PD" && (entries.Count == 0 || entries.Sum(e => (decimal)e["price"] * (decimal)e["quantity"]) != amount))
        {
            error = $"the amount {amount} is not the sum of the document's entries";
        }
        else if (type == "UF" && string.IsNullOrEmpty((string)request["invoiceId"]))
        {
            error = "an invoice payment needs its invoice id";
        }
        else if (entries.Any(e => (string)e["itemType"] == "REFUND" && string.IsNullOrEmpty((string)e["referenceDocumentId"])))
        {
            error = "a refunded entry needs the id of the document it refunds";
        }
        if (error != null)
        {
            return Results.Json(new JsonObject { ["error"] = error });
        }
        var document = Register(request, type, amount);
        document["documentEntries"] = new JsonArray(entries.Select(e => e.DeepClone()).ToArray());
        document["invoiceId"] = (string)request["invoiceId"];
        document["paymentTypes"] = request["payments"]?.DeepClone();
        return Results.Json(new JsonObject { ["document"] = document });
    }

    IResult Cash(JsonObject request)
    {
        var amount = (decimal?)request["amount"] ?? 0m;
        if (_merchant == null || amount == 0m)
        {
            return Results.Json(new JsonObject { ["errorMessage"] = _merchant == null ? "no merchant: upload the authorization data first" : "a cash document needs an amount" });
        }
        var cash = Register(request, amount > 0 ? "VK" : "VY", amount);
        cash["sequenceid"] = cash["sequenceId"]?.DeepClone();
        cash["documentType"] = cash["type"]?.DeepClone();
        return Results.Json(new JsonObject { ["cash"] = cash });
    }

    /// <summary>Numbers the document and registers it: the PKP is the hash of its content, the OKP the hash of the PKP, the UID is given by the registration.</summary>
    JsonObject Register(JsonObject request, string type, decimal amount)
    {
        lock (_lock)
        {
            var sequence = ++_sequence;
            var now = DateTime.Now;
            var content = $"{_merchant["dic"]};{_merchant["cashRegisterCode"]};{sequence};{type};{Date(now)};{amount.ToString("0.00", CultureInfo.InvariantCulture)};{request.ToJsonString()}";
            // The PKP is a bare SHA-256 hash of this content, made with no key, where a real eKasa
            // PKP is a signature made with the cash register's private key.
            var pkp = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(content)));
            var okp = string.Join("-", Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(pkp))).ToLowerInvariant().Chunk(8).Select(c => new string(c)));
            // The UID is a random GUID with an O- prefix, made here, where the real one is issued
            // by the tax authority's system when the document is registered.
            var document = new JsonObject
            {
                ["type"] = type, ["sequenceId"] = sequence, ["amount"] = amount, ["merchant"] = _merchant.DeepClone(),
                ["cashRegisterCode"] = (string)_merchant["cashRegisterCode"], ["createDate"] = Date(now), ["issueDate"] = Date(now),
                ["processDate"] = Date(now), ["pkp"] = pkp, ["okp"] = okp, ["uuid"] = "O-" + Guid.NewGuid().ToString("N").ToUpperInvariant(),
                ["externalId"] = (string)request["externalId"],
            };
            _documents.Add(document);
            return document;
        }
    }

    static string Receipt(JsonObject document) =>
        $"{document["merchant"]?["corporateFullName"]}\nDIC {document["merchant"]?["dic"]}\n{document["type"]} {document["sequenceId"]} {document["issueDate"]}\n" +
        $"Suma {(decimal)document["amount"]:0.00}\nUID {document["uuid"]}\nOKP {document["okp"]}";
}
