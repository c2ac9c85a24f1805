// Stand-in for the PC3000 eKasa local service: start it with `dotnet run --project stubs/PC3000Ekasa -- [port]`;
// it listens on 127.0.0.1, by default on 13083, the address PC3000FiscalWrapperService calls (http://localhost:13083).
using PC3000Ekasa;

await using var server = await EkasaServer.Start(args.Length > 0 ? int.Parse(args[0]) : EkasaServer.DefaultPort);
Console.WriteLine($"eKasa at {server.Url} (Ctrl+C to stop)");
await server.WaitForShutdownAsync();
