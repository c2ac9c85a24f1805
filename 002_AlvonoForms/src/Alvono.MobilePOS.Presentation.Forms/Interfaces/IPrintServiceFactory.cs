/*
 * Hands out the printer service and exposes its settings; print lines are converted to bytes
 * either without width and font arguments, left to the implementation, or with explicit paper
 * width and font size.
 */
using System.Collections.Generic;
using Alvono.Base.PrintObjects;

namespace Alvono.Forms.Interfaces
{
    public interface IPrintServiceFactory
    {
        bool IsExternalPrinter { get; }
        int PrintWidthInChars { get; }
        int PrinterPaperWidth { get; }
        int PrinterFontSize { get; }

        IPrintService GetPrinter();

        byte[] ConvertToBytes(List<PrintLineBase> printLines);

        byte[] ConvertToBytes(List<PrintLineBase> printLines, int printerPaperWidth, int printerFontSize);
    }
}
