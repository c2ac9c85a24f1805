/*
 * Draws nothing and returns Count font spacings of space: Count 3 with spacing 20 gives 60, and a
 * Count of zero or less gives 0.
 */
using System.Threading.Tasks;
using Alvono.Base.PrintObjects;
using SkiaSharp;

namespace Lantetec.Ticketstorage.PrintEngine.Printers
{
    public class PrintLineEmptyPrinter : BasePrinterGeneric<PrintLineEmpty>
    {
        public override Task<float> Print(PrintLineEmpty printObject, SKCanvas canvas, SKPaint paint, float y, float lineWidth,
            int defaultFontSize)
        {
            float height =0;
            for(int i = 0;i < printObject.Count;i++)
            {
                height += MeasureHeight(paint);
            }
            return Task.FromResult(height);
        }
    }
}
