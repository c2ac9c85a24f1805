/*
 * Implements IKitchenPrinterService without doing any printing. GetPrinters returns a new empty
 * list on each call, and both Print overloads, RegisterPrinter and UnregisterPrinter do nothing,
 * so registered printers never appear in GetPrinters.
 */
using Alvono.Base.PrintObjects;
using System.Collections.Generic;

namespace Lantetec.Domain.Interfaces
{
    public class FakeKitchenPrinterService : IKitchenPrinterService
    {
        public IList<string> GetPrinters()
        {
            return new List<string>();
        }

        public void Print(string printerName, List<PrintLineBase> printLines)
        {
            
        }

        public void Print(string printerName, byte[] data)
        {
           
        }

        public void RegisterPrinter(string printerName, string ipAddress, int port)
        {
           
        }

        public void UnregisterPrinter(string printerName)
        {
        
        }
    }
}
