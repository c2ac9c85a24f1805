using System.Collections;
using System.Linq;

namespace Alvono.Forms.UWP
{
    /// <summary>Column alignment of a printed line.</summary>
    public enum Alignment
    {
        LEFT,
        CENTER,
        RIGHT
    }

    /// <summary>A 1-bit image: a dot (black) per pixel, row by row.</summary>
    public class BitmapData
    {
        public BitArray Dots { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public static class ByteHelper
    {
        static readonly byte[] Utf8ByteOrderMark = { 0xEF, 0xBB, 0xBF };

        /// <summary>The bytes without the UTF-8 byte order mark they start with.</summary>
        public static byte[] CleanByteOrderMark(byte[] bytes)
            => bytes.Take(3).SequenceEqual(Utf8ByteOrderMark) ? bytes.Skip(3).ToArray() : bytes;
    }
}
