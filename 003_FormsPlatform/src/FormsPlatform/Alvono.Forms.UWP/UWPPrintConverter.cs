/*
 * Renders a barcode to an SKImage for the shared print-to-image conversion, using ZXing's UWP
 * writer at the requested format and pixel size.
 */
using System.Threading.Tasks;
using Alvono.Forms.Services;
using SkiaSharp.Views.UWP;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using SkiaSharp;

namespace Alvono.Forms.UWP
{
    public class UWPPrintConverter : PrintToImageConverter
    {
        protected override Task<SKImage> ConvertAsync(BarcodeFormat barcodeFormat, string input, int width, int height)
        {
            var result = new TaskCompletionSource<SKImage>();
            ZXing.Mobile.BarcodeWriter writer = null;
            // The writer is built and run on the main thread. The returned task completes only
            // after that callback runs, with either the image or the exception the encoding threw.
            Device.BeginInvokeOnMainThread(() =>
            {
                writer = new ZXing.Mobile.BarcodeWriter()
                {
                    Format = barcodeFormat,
                    Options = new ZXing.Common.EncodingOptions()
                    {
                        Height = height,
                        Width = width
                    }
                };

                try
                {
                    var skBitmap = writer.Write(input).ToSKImage();
                    result.TrySetResult(skBitmap);
                }
                catch (System.Exception ex)
                {
                    result.TrySetException(ex);
                }
            });
            return result.Task;
        }
    }
}
