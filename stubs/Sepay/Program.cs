// Stand-in for SEPAY's Wireless ECR service: start it with `dotnet run --project stubs/Sepay -- <port> <merchant public key file (RSA XML)>`;
// the device's parameters name it as their third field (sid|login|http://127.0.0.1:<port>/SepayWECR/wecr.asmx|<private key XML>).
using Sepay;

await using var server = await SepayServer.Start(args.Length > 0 ? int.Parse(args[0]) : 5085, File.ReadAllText(args.Length > 1 ? args[1] : "merchant-public-key.xml"));
Console.WriteLine($"SEPAY WECR at {server.Url} (Ctrl+C to stop)");
await server.WaitForShutdownAsync();
