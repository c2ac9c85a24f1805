// Stand-in for ZXing.Mobile.BarcodeWriter on UWP: ZXing.Net encodes the code and draws it as pixels, which fill a
// WriteableBitmap (of the Windows stand-in) as the UWP renderer does.
using Windows.UI.Xaml.Media.Imaging;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Mobile
{
    public class BarcodeWriter : BarcodeWriter<WriteableBitmap>
    {
        public BarcodeWriter() { Renderer = new WriteableBitmapRenderer(); }

        class WriteableBitmapRenderer : IBarcodeRenderer<WriteableBitmap>
        {
            public WriteableBitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, new EncodingOptions());

            public WriteableBitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
            {
                var pixels = new PixelDataRenderer().Render(matrix, format, content, options);
                var bitmap = new WriteableBitmap(pixels.Width, pixels.Height);
                pixels.Pixels.CopyTo(bitmap.Pixels, 0);
                return bitmap;
            }
        }
    }
}
