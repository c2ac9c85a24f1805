// Stand-in for the Tickethub ticketing server that the POS reaches over HTTP (IGlobalState.CapacityServiceUrl): start it with
// `dotnet run --project stubs/Tickethub -- <port> [tickethub-seed.json]`; it listens on 127.0.0.1.
using Tickethub;

var port = args.Length > 0 ? int.Parse(args[0]) : 5090;
await using var server = await TickethubServer.Start(port, args.Length > 1 ? args[1] : null);
Console.WriteLine($"Tickethub at {server.Url} (Ctrl+C to stop)");
await server.WaitForShutdownAsync();
