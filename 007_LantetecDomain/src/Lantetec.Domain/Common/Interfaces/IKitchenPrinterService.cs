/*
 * Registers kitchen printers by name with an IP address and port. Print and UnregisterPrinter then
 * refer to a printer by that name, and Print accepts either print line objects or raw bytes.
 */
using System.Collections.Generic;
using Alvono.Base.PrintObjects;

namespace Lantetec.Domain.Interfaces
{
    public interface IKitchenPrinterService
    {
        void RegisterPrinter(string printerName, string ipAddress, int port);
        void UnregisterPrinter(string printerName);
        void Print(string printerName, List<PrintLineBase> printLines);
        void Print(string printerName, byte[] data);
        IList<string> GetPrinters();
    }
}
