// Stand-in for the Srv4Pos control-unit service: start it with `dotnet run --project stubs/Srv4Pos -- <port> <apiKey> <organizationNumber>`;
// it listens on 127.0.0.1, and the device's FiscalizationConfiguration names it ({"url":"http://127.0.0.1:<port>/","apiKey":..,"cashRegisterId":..,"fiscalAddress":..}).
using Srv4Pos;

await using var server = await Srv4PosServer.Start(args.Length > 0 ? int.Parse(args[0]) : 5082, args.Length > 1 ? args[1] : "key", args.Length > 2 ? args[2] : "5560000000");
Console.WriteLine($"Srv4Pos at {server.Url} (Ctrl+C to stop)");
await server.WaitForShutdownAsync();
