// Stand-in for the printers 007 reaches over the network, written from their callers: a raw TCP port (a BOCA ticket printer
// through BocaIPInterface, an ESC/POS receipt printer) whose each connection's bytes are written, as they come, to a file in the
// folder (print-<n>.bin), and the invoice printer device that InvoicePrinterService posts to (POST /api/invoice), which keeps each
// posted invoice and writes it to the folder (invoice-<n>.json).
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Printer;

public sealed class PrinterServer : IAsyncDisposable
{
    readonly TcpListener _listener;
    readonly WebApplication _app;
    readonly CancellationTokenSource _stop = new();
    int _count;

    public string Folder { get; }
    public int RawPort => ((IPEndPoint)_listener.LocalEndpoint).Port;
    public string InvoiceUrl => _app.Urls.First() + "/api/invoice";

    readonly MemoryStream _received = new();

    /// <summary>All that the raw port has received so far, as text (Latin-1).</summary>
    public string Received { get { lock (_received) return System.Text.Encoding.Latin1.GetString(_received.ToArray()); } }

    /// <summary>The invoices posted, in order.</summary>
    public ConcurrentQueue<JsonObject> Invoices { get; } = new();

    PrinterServer(string folder, TcpListener listener, WebApplication app)
    {
        Folder = folder;
        _listener = listener;
        _app = app;
    }

    /// <summary>Starts the printer on 127.0.0.1 (port 0: any free port), writing to the folder.</summary>
    public static async Task<PrinterServer> Start(string folder, int rawPort = 0, int invoicePort = 0)
    {
        Directory.CreateDirectory(folder);
        var listener = new TcpListener(IPAddress.Loopback, rawPort);
        listener.Start();
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{invoicePort}");
        var printer = new PrinterServer(folder, listener, builder.Build());
        printer._app.MapPost("/api/invoice", (JsonObject invoice) =>
        {
            printer.Invoices.Enqueue(invoice);
            File.WriteAllText(Path.Combine(folder, $"invoice-{Interlocked.Increment(ref printer._count)}.json"), invoice.ToJsonString());
            return Microsoft.AspNetCore.Http.Results.Ok();
        });
        await printer._app.StartAsync();
        _ = printer.AcceptAsync();
        return printer;
    }

    async Task AcceptAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
            catch (Exception) { return; }
            _ = Task.Run(async () =>
            {
                // a printer gets its data as it comes: the sender need not close the connection
                using (client)
                await using (var file = File.Create(Path.Combine(Folder, $"print-{Interlocked.Increment(ref _count)}.bin")))
                {
                    var buffer = new byte[8192];
                    int read;
                    try
                    {
                        while ((read = await client.GetStream().ReadAsync(buffer, _stop.Token)) > 0)
                        {
                            await file.WriteAsync(buffer.AsMemory(0, read));
                            await file.FlushAsync();
                            lock (_received) _received.Write(buffer, 0, read);
                        }
                    }
                    catch (Exception) { } // the connection was dropped or the printer stops: keep what came
                }
            });
        }
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        _stop.Cancel();
        _listener.Stop();
        await _app.DisposeAsync();
    }
}
