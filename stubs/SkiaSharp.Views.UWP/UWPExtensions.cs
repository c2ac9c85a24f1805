// Stand-in for SkiaSharp.Views.UWP's extensions: a WriteableBitmap (of the Windows stand-in) becomes an SKImage of its pixels.
using Windows.UI.Xaml.Media.Imaging;

namespace SkiaSharp.Views.UWP
{
    public static class UWPExtensions
    {
        public static SKImage ToSKImage(this WriteableBitmap bitmap)
            => SKImage.FromPixelCopy(new SKImageInfo(bitmap.PixelWidth, bitmap.PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul), bitmap.Pixels);
    }
}
