using System.Threading.Tasks;
using SkiaSharp;

namespace Alvono.Base.PrintObjects
{
    /// <summary>
    /// Reserves blank vertical space without drawing: Count times the paint's FontSpacing, so three
    /// lines at 20 px spacing return 60; zero or a negative Count gives 0.
    /// </summary>
    public class PrintLineEmpty : PrintLineBase
    {
        public int Count { get; set; }


        public PrintLineEmpty()
        {
            Count = 1;
        }

        public PrintLineEmpty(int count)
        {
            Count = count;
        }



        public override Task<float> Print(SKCanvas cavas, SKPaint paint, float y, float lineWidth, int defaultFontSize)
        {
            var heightInPix = 0f;

            for (int i = 0; i < Count; i++)
            {
                heightInPix += MeasureHeight(paint);
            }
            
            return Task.FromResult(heightInPix);
        }
    }
}
