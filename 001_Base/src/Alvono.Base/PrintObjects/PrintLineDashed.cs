/*
 * Draws a dashed rule across the full width, 5 units on and 5 off, on the shared paint.
 */
using System.Threading.Tasks;
using SkiaSharp;

namespace Alvono.Base.PrintObjects
{
    /// <summary>
    /// A dashed line over the full paper width.
    /// </summary>
    public class PrintLineDashed : PrintLineBase
    {
        public static PrintLineDashed Create() => new PrintLineDashed();

        public override Task<float> Print(SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize)
        {
            var originalEffect = paint.PathEffect;
            paint.PathEffect = SKPathEffect.CreateDash(new[] { 5f, 5f }, 5);
            canvas.DrawLine(0, y, lineWidth, y, paint);
            // Restores the paint's path effect so later lines drawn with the same paint are not
            // dashed.
            paint.PathEffect = originalEffect;
            // The height returned is what moves the caller down to the next line.
            return Task.FromResult(MeasureHeight(paint));
        }
    }
}
