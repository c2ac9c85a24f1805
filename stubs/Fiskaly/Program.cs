// Stand-in for the Fiskaly SIGN DE cloud API: start it with `dotnet run --project stubs/Fiskaly -- <port> <apiKey> <apiSecret>`;
// it listens on 127.0.0.1, and the device's FiscalizationConfiguration names it ({"url":"http://127.0.0.1:<port>/","apiKey":..,"apiSecret":..}).
using Fiskaly;

await using var server = await FiskalyServer.Start(args.Length > 0 ? int.Parse(args[0]) : 5081, args.Length > 1 ? args[1] : "key", args.Length > 2 ? args[2] : "secret");
Console.WriteLine($"Fiskaly at {server.Url} (Ctrl+C to stop)");
await server.WaitForShutdownAsync();
