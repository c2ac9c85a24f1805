/*
 * Sends a print line to the printer for its runtime type and returns the height that printer used.
 * The image conversion delegate is kept here and passed only to the bitmap printer. A new printer
 * instance is created for each line.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base.PrintObjects;
using SkiaSharp;

namespace Lantetec.Ticketstorage.PrintEngine.Printers
{
    public class PrinterFactory
    {
        private readonly Func<PrintLineBitmap, Task<SKImage>> _convertToQrCode;

        public PrinterFactory(Func<PrintLineBitmap, Task<SKImage>> convertToQrCode)
        {
            _convertToQrCode = convertToQrCode;
        }

        /// <summary>
        /// Types are tested in order, so a type deriving from one listed earlier goes to that
        /// earlier printer. Unknown types draw nothing and return height 0.
        /// </summary>
        public Task<float> Print(PrintLineBase printLineBase, SKCanvas canvas, SKPaint paint, float y, float lineWidth,
            int defaultFontSize)
        {
            if(printLineBase is PrintLineBitmap printLineBitmap)
                return new PrintLineBitmapPrinter { ConvertToQrCode = _convertToQrCode}.Print(printLineBitmap, canvas, paint, y, lineWidth, defaultFontSize);
            if(printLineBase is PrintLineColumns printLineColumns)
                return new PrintLineColumnsPrinter().Print(printLineColumns, canvas, paint, y, lineWidth, defaultFontSize);
            if(printLineBase is PrintLineDashed printLineDashed)
                return new PrintLineDashedPrinter().Print(printLineDashed, canvas, paint, y, lineWidth, defaultFontSize);
            if(printLineBase is PrintLineEmpty printLineEmpty)
                return new PrintLineEmptyPrinter().Print(printLineEmpty, canvas, paint, y, lineWidth, defaultFontSize);
            if(printLineBase is PrintLineSimpleLine printLineSimpleLine)
                return new PrintLineSimpleLinePrinter().Print(printLineSimpleLine, canvas, paint, y, lineWidth, defaultFontSize);
            if(printLineBase is PrintLineText printLineText)
                return new PrintLineTextPrinter().Print(printLineText, canvas, paint, y, lineWidth, defaultFontSize);
            return Task.FromResult(0f);
        }
    }
}
