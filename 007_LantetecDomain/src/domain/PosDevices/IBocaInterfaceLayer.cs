/*
 * Printer layer contract: connect with a string, print a string batch or raw bytes with a size,
 * read status and results, and receive status change events.
 */
using System;


namespace Lantetec.Domain.PosDevices
{
    public delegate void PrintStatusChangedDelegate(int TicketNumber, int BatchSize, bool OutOfPaper, bool Disconnected);

    /// <summary>
    /// Has no explicit values, so members run from 0 to 4, with Normal as the default.
    /// </summary>
    public enum PrinterStatus
    {
        Normal,
        OutOfPaper,
        OutOfOrder,
        PaperJam,
        CutterJam,
    }

    public interface IBocaInterfaceLayer
    {
        bool Connect(string ConnectionInfo);
        void Disconnect();
        PosDeviceBocaPrinter.PrinterStatusList BocaPrinterStatus { get; }
        PosDeviceBocaPrinter.PrintResults PrintResult { get; }
        PosDeviceBocaPrinter.PrintResults PrintBatch(string Data, int size);
        PosDeviceBocaPrinter.PrintResults PrintRaw(byte[] Buffer, int size);

        bool Connected { get; }

        event PrintStatusChangedDelegate PrintStatusChangedEvent;
    }
}
