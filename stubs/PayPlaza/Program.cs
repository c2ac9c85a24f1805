// Stand-in for the PayPlaza ECR service and its relay: start it with `dotnet run --project stubs/PayPlaza -- <port>`; the
// device's parameters name the relay as their fifth field (ECRID|certificate|password|URL|http://127.0.0.1:<port>/api/PayplazaFunction).
using PayPlaza;

await using var server = await PayPlazaServer.Start(args.Length > 0 ? int.Parse(args[0]) : 5084);
Console.WriteLine($"PayPlaza relay at {server.RelayUrl} (Ctrl+C to stop)");
await server.WaitForShutdownAsync();
