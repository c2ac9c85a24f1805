// Stand-in for ESCPOS_NET's EPSON emitter and ByteSplicer, written from 003's and 007's calls: real ESC/POS bytes. An image
// (PNG or any format SkiaSharp decodes) becomes a 1-bit raster, dark where its luminance is under half.
using ESCPOS_NET.Utilities;
using SkiaSharp;

namespace ESCPOS_NET.Utilities
{
    public static class ByteSplicer
    {
        public static byte[] Combine(params byte[][] arrays) => arrays.SelectMany(a => a ?? Array.Empty<byte>()).ToArray();
    }

    public class ByteArrayBuilder
    {
        private readonly List<byte> _bytes = new();

        public ByteArrayBuilder Append(byte[] bytes)
        {
            _bytes.AddRange(bytes ?? Array.Empty<byte>());
            return this;
        }

        public byte[] ToArray() => _bytes.ToArray();
    }
}

namespace ESCPOS_NET.Emitters
{
    public class EPSON
    {
        /// <summary>ESC a 1.</summary>
        public byte[] CenterAlign() => new byte[] { 0x1B, 0x61, 0x01 };

        /// <summary>The image as a raster bit image: GS v 0 when legacy, else stored as graphics data (GS ( L, fn 112) and
        /// printed (GS ( L, fn 50); a pixel is a dot.</summary>
        public byte[] PrintImage(byte[] image, bool isHiDPI, bool isLegacy = false, int maxWidthDots = -1, int imageType = 1)
        {
            // isHiDPI and maxWidthDots are ignored here; ESCPOS_NET uses them for dot density and
            // to shrink wider images.
            using var bitmap = SKBitmap.Decode(image) ?? throw new ArgumentException("Not an image.", nameof(image));
            int width = bitmap.Width, height = bitmap.Height, bytesPerRow = (width + 7) / 8;
            var raster = new byte[bytesPerRow * height];
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                {
                    var c = bitmap.GetPixel(x, y);
                    var luminance = (c.Red * 0.3 + c.Green * 0.59 + c.Blue * 0.11) * c.Alpha / 255 + (255 - c.Alpha);
                    if (luminance < 128) raster[y * bytesPerRow + x / 8] |= (byte)(0x80 >> (x % 8));
                }
            if (isLegacy)
                return ByteSplicer.Combine(new byte[] { 0x1D, 0x76, 0x30, 0x00, (byte)bytesPerRow, (byte)(bytesPerRow >> 8), (byte)height, (byte)(height >> 8) }, raster);
            var size = raster.Length + 10;
            return ByteSplicer.Combine(
                new byte[] { 0x1D, 0x38, 0x4C, (byte)size, (byte)(size >> 8), (byte)(size >> 16), (byte)(size >> 24), 0x30, 0x70, 0x30, 0x01, 0x01, (byte)imageType, (byte)width, (byte)(width >> 8), (byte)height, (byte)(height >> 8) },
                raster,
                new byte[] { 0x1D, 0x28, 0x4C, 0x02, 0x00, 0x30, 0x32 });
        }
    }
}
