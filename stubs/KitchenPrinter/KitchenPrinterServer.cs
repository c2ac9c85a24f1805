// Stand-in for a network kitchen printer (an ESC/POS receipt printer on the kitchen's network, port 9100 as a rule):
// a TCP listener on 127.0.0.1 that appends every byte it receives to a file, so what the till printed can be read back.
// Run: dotnet run --project stubs/KitchenPrinter -- <port> <file>
using System.Net;
using System.Net.Sockets;

namespace KitchenPrinter;

public sealed class KitchenPrinterServer : IDisposable
{
    readonly TcpListener _listener;
    readonly object _fileLock = new();

    public int Port { get; }
    public string File { get; }

    KitchenPrinterServer(int port, string file)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        File = file;
        _ = AcceptAsync();
    }

    public static KitchenPrinterServer Start(int port, string file) => new(port, file);

    async Task AcceptAsync()
    {
        while (true)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Receive(client));
        }
    }

    void Receive(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        using (var received = new MemoryStream())
        {
            stream.CopyTo(received);
            lock (_fileLock)
                using (var file = new FileStream(File, FileMode.Append))
                    file.Write(received.ToArray());
        }
    }

    public void Dispose() => _listener.Stop();

    static void Main(string[] args)
    {
        using var printer = Start(int.Parse(args[0]), args[1]);
        Console.WriteLine($"Kitchen printer on 127.0.0.1:{printer.Port}, printing to {printer.File}");
        Thread.Sleep(Timeout.Infinite);
    }
}
