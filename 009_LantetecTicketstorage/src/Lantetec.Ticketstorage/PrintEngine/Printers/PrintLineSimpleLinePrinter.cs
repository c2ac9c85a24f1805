/*
 * Draws a horizontal rule with a chosen thickness, width share and alignment, optionally dashed.
 * It advances by one font spacing whatever the thickness or count. Stroke width and path effect
 * are restored before returning.
 */
using System.Threading.Tasks;
using Alvono.Base.PrintObjects;
using SkiaSharp;

namespace Lantetec.Ticketstorage.PrintEngine.Printers
{
    public class PrintLineSimpleLinePrinter : BasePrinterGeneric<PrintLineSimpleLine>
    {
        public override Task<float> Print(PrintLineSimpleLine printObject, SKCanvas canvas, SKPaint paint, float y, float lineWidth,
            int defaultFontSize)
        {
            var currentY = y;
            var oldStrokeWidth = paint.StrokeWidth;
            var oldPathEffect = paint.PathEffect;
            paint.StrokeWidth = printObject.Tickness;
            if (printObject.Dashed)
                paint.PathEffect = SKPathEffect.CreateDash(new float[] { 5, 5 }, 5);
            // 50% of 512 units is 256: Left spans 0–256, Right 256–512 and Center 128–384.
            var widthAbsolute = (printObject.WidthPercentage / 100f) * lineWidth;
            var linestart = 0f;
            var lineend = widthAbsolute;

            switch(printObject.Align)
            {
                case TextAlign.Right:
                    linestart = lineWidth - widthAbsolute;
                    lineend = lineWidth;
                    break;
                case TextAlign.Center:
                    linestart = (lineWidth - widthAbsolute) / 2;
                    lineend = linestart + widthAbsolute;
                    break;
            }
            canvas.DrawLine(linestart, currentY, lineend, currentY, paint);
            // Extra lines are stacked upwards, each two thicknesses above the previous one:
            // thickness 2 with Count 3 draws at y, y−4 and y−8.
            if (printObject.Count > 1)
            {
                for (var i = 1; i < printObject.Count; i++)
                {
                    currentY -= printObject.Tickness * 2;
                    canvas.DrawLine(linestart, currentY, lineend, currentY, paint);
                }
            }

            var height = MeasureHeight(paint);
            paint.StrokeWidth = oldStrokeWidth;
            paint.PathEffect = oldPathEffect;
            return Task.FromResult(height);
        }
    }
}
