// Stand-in for the back office (BOS) that the POS reaches over HTTP: start it with
// `dotnet run --project stubs/BackOffice -- <port> [seed.json]`; it listens on 127.0.0.1.
using BackOffice;

var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
await using var server = await BackOfficeServer.Start(port, args.Length > 1 ? args[1] : null);
Console.WriteLine($"Back office at {server.Url} (Ctrl+C to stop)");
await server.WaitForShutdownAsync();
