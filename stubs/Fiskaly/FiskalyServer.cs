// Stand-in for the Fiskaly SIGN DE cloud API (a German cloud TSE) that 007's FiskalyService calls, written from that caller:
// sign-in with the account's api key and secret (a bearer token), TSS set-up (created, uninitialized, admin PIN from the PUK,
// admin login, initialized), clients, and transactions in revisions (ACTIVE, then FINISHED with the receipt's amounts), each
// revision counted and signed with the TSS's own ECDSA P-256 key. State lives in memory.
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

namespace Fiskaly;

public sealed class FiskalyServer : IAsyncDisposable
{
    const string Algorithm = "ecdsa-plain-SHA256";
    static readonly string[] VatRateOrder = ["19", "7", "10.7", "5.5", "0"]; // the order of the amounts in a receipt's process data

    sealed class Tss
    {
        public JsonObject Json;
        public ECDsa Key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        public string Puk = Convert.ToHexString(RandomNumberGenerator.GetBytes(5));
        public string Pin;
        public bool AdminAuthenticated;
        public int SignatureCounter, TransactionCounter;
        public readonly ConcurrentDictionary<string, JsonObject> Clients = new();
        public readonly ConcurrentDictionary<string, JsonObject> Transactions = new();
        public string State => (string)Json["state"];
        public string PublicKey => Convert.ToBase64String(Key.ExportSubjectPublicKeyInfo());
    }

    readonly WebApplication _app;
    readonly string _apiKey, _apiSecret;
    readonly ConcurrentDictionary<string, bool> _tokens = new();
    readonly ConcurrentDictionary<string, Tss> _tss = new();

    public string Url { get; private set; }

    FiskalyServer(WebApplication app, string apiKey, string apiSecret)
    {
        _app = app;
        _apiKey = apiKey;
        _apiSecret = apiSecret;
    }

    /// <summary>Starts the API on 127.0.0.1 (port 0: any free port) for the account with this key and secret; Url is its base address.</summary>
    public static async Task<FiskalyServer> Start(int port, string apiKey, string apiSecret)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var server = new FiskalyServer(builder.Build(), apiKey, apiSecret);
        server.MapRoutes();
        await server._app.StartAsync();
        server.Url = server._app.Urls.First() + "/";
        return server;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    static IResult Error(int status, string code, string message) =>
        Results.Json(new JsonObject { ["status_code"] = status, ["code"] = code, ["message"] = message }, statusCode: status);

    static async Task<JsonObject> Body(HttpRequest request) => (await JsonNode.ParseAsync(request.Body))?.AsObject() ?? new JsonObject();

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    void MapRoutes()
    {
        _app.MapPost("/auth", async (HttpRequest request) =>
        {
            var body = await Body(request);
            if ((string)body["api_key"] != _apiKey || (string)body["api_secret"] != _apiSecret)
            {
                return Error(401, "E_UNAUTHORIZED", "invalid api key or secret");
            }
            var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24));
            // Tokens stay valid for the server's lifetime: expires_in is reported as 3600 seconds
            // but never enforced, whereas the Fiskaly API turns away an expired token.
            _tokens[token] = true;
            return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 });
        });
        _app.MapGet("/tss", (HttpRequest request) => Signed(request, () =>
            Results.Json(new JsonObject { ["data"] = new JsonArray(_tss.Values.Select(t => (JsonNode)Public(t)).ToArray()), ["count"] = _tss.Count })));
        _app.MapPut("/tss/{id}", (HttpRequest request, string id) => Signed(request, async () =>
        {
            var body = await Body(request);
            var tss = new Tss();
            tss.Json = new JsonObject
            {
                ["_id"] = id, ["_type"] = "TSS", ["_env"] = "TEST", ["_version"] = "2.0.0", ["state"] = "CREATED",
                ["description"] = (string)body["description"], ["metadata"] = body["metadata"]?.DeepClone() ?? new JsonObject(),
                ["time_creation"] = Now, ["public_key"] = tss.PublicKey, ["signature_algorithm"] = Algorithm,
                ["signature_timestamp_format"] = "unixTime", ["transaction_data_encoding"] = "UTF-8",
                ["serial_number"] = Convert.ToHexString(SHA256.HashData(tss.Key.ExportSubjectPublicKeyInfo())).ToLowerInvariant(),
            };
            if (!_tss.TryAdd(id, tss))
            {
                return Error(409, "E_TSS_CONFLICT", $"tss {id} exists");
            }
            var created = Public(tss);
            created["admin_puk"] = tss.Puk;
            return Results.Json(created);
        }));
        _app.MapPatch("/tss/{id}", (HttpRequest request, string id) => WithTss(request, id, async tss =>
        {
            var state = (string)(await Body(request))["state"];
            var allowed = (tss.State, state) switch
            {
                ("CREATED", "UNINITIALIZED") or (_, "DISABLED") => true,
                ("UNINITIALIZED", "INITIALIZED") when !tss.AdminAuthenticated => (bool?)null,
                ("UNINITIALIZED", "INITIALIZED") => true,
                _ => false,
            };
            if (allowed == null)
            {
                return Error(401, "E_ADMIN_NOT_AUTHENTICATED", "the admin is not authenticated");
            }
            if (allowed == false)
            {
                return Error(400, "E_TSS_STATE", $"tss cannot go from {tss.State} to {state}");
            }
            tss.Json["state"] = state;
            return Results.Json(Public(tss));
        }));
        _app.MapPatch("/tss/{id}/admin", (HttpRequest request, string id) => WithTss(request, id, async tss =>
        {
            var body = await Body(request);
            if ((string)body["admin_puk"] != tss.Puk || string.IsNullOrEmpty((string)body["new_admin_pin"]))
            {
                return Error(401, "E_INVALID_PUK", "wrong admin puk");
            }
            tss.Pin = (string)body["new_admin_pin"];
            return Results.Json(new JsonObject());
        }));
        _app.MapPost("/tss/{id}/admin/auth", (HttpRequest request, string id) => WithTss(request, id, async tss =>
        {
            tss.AdminAuthenticated = tss.Pin != null && (string)(await Body(request))["admin_pin"] == tss.Pin;
            return tss.AdminAuthenticated ? Results.Json(new JsonObject()) : Error(401, "E_INVALID_PIN", "wrong admin pin");
        }));
        _app.MapPost("/tss/{id}/admin/logout", (HttpRequest request, string id) => WithTss(request, id, tss =>
        {
            tss.AdminAuthenticated = false;
            return Task.FromResult(Results.Json(new JsonObject()));
        }));
        _app.MapGet("/tss/{id}/client", (HttpRequest request, string id) => WithTss(request, id, tss =>
            Task.FromResult(Results.Json(new JsonObject { ["data"] = new JsonArray(tss.Clients.Values.Select(c => c.DeepClone()).ToArray()), ["count"] = tss.Clients.Count }))));
        _app.MapPut("/tss/{id}/client/{clientId}", (HttpRequest request, string id, string clientId) => WithTss(request, id, async tss =>
        {
            if (tss.State != "INITIALIZED")
            {
                return Error(400, "E_TSS_NOT_INITIALIZED", "the tss is not initialized");
            }
            var body = await Body(request);
            var client = new JsonObject
            {
                ["_id"] = clientId, ["_type"] = "CLIENT", ["serial_number"] = (string)body["serial_number"], ["tss_id"] = id,
                ["metadata"] = body["metadata"]?.DeepClone() ?? new JsonObject(), ["time_creation"] = Now,
            };
            tss.Clients[clientId] = client;
            return Results.Json(client.DeepClone());
        }));
        _app.MapPut("/tss/{id}/tx/{txId}", (HttpRequest request, string id, string txId, int tx_revision) => WithTss(request, id, async tss =>
        {
            var body = await Body(request);
            if (tss.State != "INITIALIZED" || !tss.Clients.TryGetValue((string)body["client_id"] ?? "", out var client))
            {
                return Error(400, "E_CLIENT_NOT_FOUND", "no such client on an initialized tss");
            }
            lock (tss)
            {
                tss.Transactions.TryGetValue(txId, out var tx);
                var latest = tx == null ? 0 : (int)tx["latest_revision"];
                if (tx_revision != latest + 1 || (tx != null && (string)tx["state"] != "ACTIVE"))
                {
                    return Error(409, "E_TX_REVISION", $"revision {tx_revision} does not follow {latest} of an active transaction");
                }
                var state = (string)body["state"];
                tx ??= new JsonObject
                {
                    ["_id"] = txId, ["number"] = ++tss.TransactionCounter, ["time_start"] = Now, ["client_id"] = (string)client["_id"],
                    ["client_serial_number"] = (string)client["serial_number"], ["tss_serial_number"] = (string)tss.Json["serial_number"],
                    ["metadata"] = body["metadata"]?.DeepClone() ?? new JsonObject(),
                };
                tx["state"] = state;
                tx["revision"] = tx_revision;
                tx["latest_revision"] = tx_revision;
                var processData = "";
                if (state == "FINISHED")
                {
                    tx["time_end"] = Now;
                    tx["schema"] = body["schema"]?.DeepClone();
                    processData = ProcessData(body["schema"]?["standard_v1"]?["receipt"]);
                }
                var operation = tx_revision == 1 ? "startTransaction" : state == "FINISHED" ? "finishTransaction" : "updateTransaction";
                var counter = ++tss.SignatureCounter;
                var timestamp = Now;
                // The signature covers a semicolon-joined text of the operation, client serial,
                // transaction number, counter, timestamp, process type and process data, signed
                // with the TSS key, while a real TSE signs a structured log message, so the
                // signature checks out only against this text.
                var signature = Convert.ToBase64String(tss.Key.SignData(
                    Encoding.UTF8.GetBytes($"{operation};{tx["client_serial_number"]};{tx["number"]};{counter};{timestamp};Kassenbeleg-V1;{processData}"),
                    HashAlgorithmName.SHA256));
                tx["log"] = new JsonObject { ["operation"] = operation, ["timestamp"] = timestamp, ["timestamp_format"] = "unixTime" };
                tx["signature"] = new JsonObject { ["value"] = signature, ["algorithm"] = Algorithm, ["counter"] = counter, ["public_key"] = tss.PublicKey };
                tx["qr_code_data"] = state == "FINISHED"
                    ? $"V0;{tx["client_serial_number"]};Kassenbeleg-V1;{processData};{tx["number"]};{counter};{tx["time_start"]};{tx["time_end"]};{Algorithm};unixTime;{signature};{tss.PublicKey}"
                    : null;
                tss.Transactions[txId] = tx;
                return Results.Json(tx.DeepClone());
            }
        }));
    }

    /// <summary>The receipt as it is signed: gross amounts per VAT rate in the fixed rate order, then the payments (Bar: cash, Unbar: other).</summary>
    static string ProcessData(JsonNode receipt)
    {
        var vat = (receipt?["amounts_per_vat_rate"] as JsonArray ?? []).ToLookup(a => (string)a["vat_rate"],
            a => decimal.Parse((string)a["amount"], CultureInfo.InvariantCulture));
        var amounts = VatRateOrder.Select(rate => vat[rate].Sum().ToString("0.00", CultureInfo.InvariantCulture));
        var payments = (receipt?["amounts_per_payment_type"] as JsonArray ?? []).Select(p =>
            $"{p["amount"]}:{((string)p["payment_type"] == "CASH" ? "Bar" : "Unbar")}:{p["currency_code"]}");
        return $"{(string)receipt?["receipt_type"] ?? "RECEIPT"}^{string.Join("_", amounts)}^{string.Join("_", payments)}";
    }

    static JsonObject Public(Tss tss) => tss.Json.DeepClone().AsObject();

    async Task<IResult> Signed(HttpRequest request, Func<Task<IResult>> handler)
    {
        var header = request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ") && _tokens.ContainsKey(header["Bearer ".Length..])
            ? await handler()
            : Error(401, "E_UNAUTHORIZED", "missing or unknown bearer token");
    }

    Task<IResult> Signed(HttpRequest request, Func<IResult> handler) => Signed(request, () => Task.FromResult(handler()));

    Task<IResult> WithTss(HttpRequest request, string id, Func<Tss, Task<IResult>> handler) =>
        Signed(request, () => _tss.TryGetValue(id, out var tss) ? handler(tss) : Task.FromResult(Error(404, "E_TSS_NOT_FOUND", $"no tss {id}")));
}
