/*
 * Draws a dashed horizontal rule across the full width at y and advances by one font spacing. The
 * paint's path effect is restored afterwards, so later lines are drawn solid.
 */
using System.Threading.Tasks;
using Alvono.Base.PrintObjects;
using SkiaSharp;

namespace Lantetec.Ticketstorage.PrintEngine.Printers
{
    public class PrintLineDashedPrinter : BasePrinterGeneric<PrintLineDashed>
    {
        public override Task<float> Print(PrintLineDashed printObject, SKCanvas canvas, SKPaint paint, float y, float lineWidth,
            int defaultFontSize)
        {
            SKPathEffect originalEffect = paint.PathEffect;
            // Dashes are 5 units on and 5 off, with the pattern phase set to 5.
            paint.PathEffect = SKPathEffect.CreateDash(new float[] { 5, 5 }, 5);
            canvas.DrawLine(0,y , lineWidth, y, paint);
            paint.PathEffect = originalEffect;
            return Task.FromResult(MeasureHeight(paint));
        }
    }
}
