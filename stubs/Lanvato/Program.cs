// Stand-in for the Lanvato ticket-vending service that the POS reaches over HTTP (ChessOvcSettings.RestUrl): start it with
// `dotnet run --project stubs/Lanvato -- <port>`; its REST root is http://127.0.0.1:<port>/ovhost/rest.
using Lanvato;

var port = args.Length > 0 ? int.Parse(args[0]) : 5095;
await using var server = await LanvatoServer.Start(port);
Console.WriteLine($"Lanvato at {server.RestUrl} (Ctrl+C to stop)");
await server.WaitForShutdownAsync();
