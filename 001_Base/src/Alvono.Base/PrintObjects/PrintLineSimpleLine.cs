/*
 * Draws a horizontal rule, optionally dashed and repeated, whose length is a percentage of the
 * line width. It takes over the paint's stroke width and path effect, restores both before
 * returning, and reports one FontSpacing of height whatever the count.
 */
using System.Threading.Tasks;
using SkiaSharp;

namespace Alvono.Base.PrintObjects
{
    public class PrintLineSimpleLine : PrintLineBase
    {
        /// <summary>
        /// Width in percentage (from 0 to 100)
        /// </summary>
        public int WidthPercentage { get; set; }
        public int Tickness { get; set; } = 2;
        public int Count { get; set; } = 1;
        public TextAlign Align { get; set; }
        public bool Dashed { get; set; }

        public override Task<float> Print(SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize)
        {
            var yPosition = y;
            
            var previousStrokeWidth = paint.StrokeWidth;
            var previousPathEffect = paint.PathEffect;
            paint.StrokeWidth = Tickness;

            if (Dashed)
            {
                // Dashes and gaps are 5 px each, with a phase of 5.
                paint.PathEffect = SKPathEffect.CreateDash(new[] { 5f, 5f }, 5);
            }

            // E.g. 50 on a 384 px line gives 192 px; centred, that spans 96 to 288. Any alignment
            // other than Right or Center starts at 0.
            var width = WidthPercentage / 100f * lineWidth;

            float x1 = 0f;
            float x2 = width;
            
            if (Align == TextAlign.Right)
            {
                x1 = lineWidth - width;
                x2 = lineWidth;
            }
            else if (Align == TextAlign.Center)
            {
                x1 = (lineWidth - width) / 2;
                x2 = x1 + width;
            } 

            canvas.DrawLine(x1, yPosition, x2, yPosition, paint);

            if (Count > 1)
            {
                for (var i = 1; i < Count; i++)
                {
                    // Extra rules are stacked upward, each two thicknesses above the previous one,
                    // so they rise into the space above y.
                    yPosition -= Tickness * 2;
                    canvas.DrawLine(x1, yPosition, x2, yPosition, paint);
                }
            }
            
            var height = MeasureHeight(paint);
            paint.StrokeWidth = previousStrokeWidth;
            paint.PathEffect = previousPathEffect;
            return Task.FromResult(height);
        }
    }
}
