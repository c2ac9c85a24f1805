using System.Collections.Generic;
using System.Threading.Tasks;
using SkiaSharp;

namespace Alvono.Forms.Services
{
    /// <summary>Cuts a receipt image into PNG slices of at most MaxHeight rows, top to bottom: a printer takes a raster
    /// image of limited height at a time.</summary>
    public class ReceiptSplitter
    {
        public const int MaxHeight = 1000;

        public Task<List<byte[]>> Split(byte[] image) => Task.Run(() =>
        {
            var slices = new List<byte[]>();
            using var bitmap = SKBitmap.Decode(image);
            for (var top = 0; top < bitmap.Height; top += MaxHeight)
            {
                using var slice = new SKBitmap();
                bitmap.ExtractSubset(slice, SKRectI.Create(0, top, bitmap.Width, System.Math.Min(MaxHeight, bitmap.Height - top)));
                using var data = SKImage.FromBitmap(slice).Encode(SKEncodedImageFormat.Png, 100);
                slices.Add(data.ToArray());
            }
            return slices;
        });
    }
}
