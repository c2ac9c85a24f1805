// Stand-in for the Piggy loyalty cloud API (register endpoints) that 007's PiggyApiService calls, written from that caller.
// Every call carries the bearer token the server was started with. Contacts are identified by a loyalty card (contact identifier)
// or their email; their credit balance rises with each credit reception (credits = unit value, rounded down) and falls by a
// reward's required credits with each reward reception, which is refused when the credits do not reach. State lives in memory,
// from a JSON seed (piggy-seed.json).
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Piggy;

public sealed class PiggyServer : IAsyncDisposable
{
    readonly WebApplication _app;
    readonly string _token;
    readonly List<JsonObject> _contacts, _rewards;

    public string Url { get; private set; }

    PiggyServer(WebApplication app, string token, JsonObject seed)
    {
        _app = app;
        _token = token;
        _contacts = seed["contacts"].AsArray().OfType<JsonObject>().ToList();
        _rewards = seed["rewards"].AsArray().OfType<JsonObject>().ToList();
    }

    /// <summary>The credits a contact (by email) has now.</summary>
    public decimal Credits(string email) => (decimal)_contacts.First(c => (string)c["email"] == email)["credits"];

    /// <summary>Starts the API on 127.0.0.1 (port 0: any free port) for the bearer token; Url is its base address.</summary>
    public static async Task<PiggyServer> Start(int port, string token, string seedFile = null)
    {
        seedFile ??= Path.Combine(AppContext.BaseDirectory, "piggy-seed.json");
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var server = new PiggyServer(builder.Build(), token, JsonNode.Parse(File.ReadAllText(seedFile)).AsObject());
        server.MapRoutes();
        await server._app.StartAsync();
        server.Url = server._app.Urls.First() + "/";
        return server;
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    void MapRoutes()
    {
        _app.MapGet("/register/contact-identifiers/find", (HttpRequest r, string contact_identifier_value) => Authorized(r, () =>
            Find(c => (string)c["card"] == contact_identifier_value, c => new JsonObject
            {
                ["data"] = new JsonObject { ["name"] = "Card", ["value"] = contact_identifier_value, ["active"] = true, ["contact"] = new JsonObject { ["uuid"] = (string)c["uuid"] } },
            }, 55007, "Loyalty card not found.")));
        _app.MapGet("/register/contacts/{uuid}", (HttpRequest r, string uuid) => Authorized(r, () => Find(c => (string)c["uuid"] == uuid, Contact, 55012, "Member not found.")));
        _app.MapGet("/register/contacts/find-one-by", (HttpRequest r, string email) => Authorized(r, () => Find(c => (string)c["email"] == email, Contact, 55012, "Member not found.")));
        _app.MapGet("/register/rewards", (HttpRequest r, string contact_uuid) => Authorized(r, () =>
            Find(c => (string)c["uuid"] == contact_uuid, _ => new JsonObject { ["data"] = new JsonArray(_rewards.Select(x => x.DeepClone()).ToArray()) }, 55012, "Member not found.")));
        _app.MapPost("/register/credit-receptions", (HttpRequest r, JsonObject body) => Authorized(r, () =>
            Find(c => Identifies(c, body), c =>
            {
                var credits = (int)Math.Floor((decimal)body["unit_value"]);
                lock (c) c["credits"] = (decimal)c["credits"] + credits;
                return new JsonObject { ["data"] = new JsonObject { ["type"] = "credit_reception", ["uuid"] = Guid.NewGuid().ToString(), ["credits"] = credits, ["unit_value"] = body["unit_value"]?.DeepClone(), ["created_at"] = DateTime.UtcNow } };
            }, 55012, "Member not found.")));
        _app.MapPost("/register/reward-receptions", (HttpRequest r, JsonObject body) => Authorized(r, () =>
        {
            var reward = _rewards.FirstOrDefault(x => (string)x["uuid"] == (string)body["reward_uuid"]);
            if (reward == null) return Error(6003, "Reward not found.", 404);
            return Find(c => Identifies(c, body), c =>
            {
                lock (c)
                {
                    var left = (decimal)c["credits"] - (decimal)reward["required_credits"];
                    if (left < 0) return null;
                    c["credits"] = left;
                }
                return new JsonObject { ["data"] = new JsonObject { ["id"] = 1, ["credits"] = -(int)reward["required_credits"], ["title"] = (string)reward["title"], ["reward"] = reward.DeepClone(), ["has_been_collected"] = true } };
            }, 55012, "Member not found.") ?? Error(1017, "Insufficient credits.", 422);
        }));
    }

    static bool Identifies(JsonObject contact, JsonObject body) =>
        (string)body["contact_uuid"] == (string)contact["uuid"] || (string)body["contact_identifier_value"] == (string)contact["card"];

    static JsonObject Contact(JsonObject c) => new()
    {
        ["data"] = new JsonObject
        {
            ["uuid"] = (string)c["uuid"], ["email"] = (string)c["email"],
            ["current_values"] = new JsonObject { ["email"] = (string)c["email"] },
            ["credit_balance"] = new JsonObject { ["balance"] = (decimal)c["credits"] },
        },
    };

    // The contact a call is about, answered by `answer` (null: refused), or Piggy's error when there is none.
    IResult Find(Func<JsonObject, bool> match, Func<JsonObject, JsonObject> answer, int code, string message)
    {
        var contact = _contacts.FirstOrDefault(match);
        if (contact == null) return Error(code, message, 404);
        var json = answer(contact);
        return json == null ? null : Results.Text(json.ToJsonString(), "application/json");
    }

    static IResult Error(int code, string message, int status) =>
        Results.Json(new JsonObject { ["message"] = message, ["code"] = code, ["status_code"] = status }, statusCode: status);

    IResult Authorized(HttpRequest request, Func<IResult> answer) =>
        request.Headers.Authorization.ToString() == "Bearer " + _token ? answer() : Error(401, "Unauthenticated.", 401);
}
