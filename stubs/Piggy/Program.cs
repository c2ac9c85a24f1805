// Stand-in for the Piggy loyalty cloud API: `dotnet run --project stubs/Piggy -- <port> <token> [piggy-seed.json]`; it listens on 127.0.0.1,
// and the till's PiggyUrl (http://127.0.0.1:<port>/api/v3/oauth/clients/) and PiggyToken point at it.
using Piggy;

await using var server = await PiggyServer.Start(args.Length > 0 ? int.Parse(args[0]) : 5090, args.Length > 1 ? args[1] : "token", args.Length > 2 ? args[2] : null);
Console.WriteLine($"Piggy at {server.Url} (Ctrl+C to stop)");
await server.WaitForShutdownAsync();
