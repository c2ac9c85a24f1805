// Stand-in for the network printers: `dotnet run --project stubs/Printer -- <folder> [rawPort] [invoicePort]`; it listens on 127.0.0.1
// (raw print data on rawPort, 9100 by default; invoices on http://127.0.0.1:<invoicePort>/api/invoice, 9800 by default) and writes what it gets to the folder.
using Printer;

await using var printer = await PrinterServer.Start(args.Length > 0 ? args[0] : "printed", args.Length > 1 ? int.Parse(args[1]) : 9100, args.Length > 2 ? int.Parse(args[2]) : 9800);
Console.WriteLine($"Printer on 127.0.0.1:{printer.RawPort}, invoices at {printer.InvoiceUrl}, writing to {printer.Folder} (Ctrl+C to stop)");
await printer.WaitForShutdownAsync();
