/*
 * Progress callback with a ticket number, a batch size and three status flags.
 */
#region

using Lantetec.Domain.PosDevices;

#endregion

namespace Lantetec.Domain.Utils
{
    public delegate void BocaPrinterProgressDelegate(int TicketNumber, int BatchSize, bool OutOfPaper, bool Completed, bool Disconnected);
}
