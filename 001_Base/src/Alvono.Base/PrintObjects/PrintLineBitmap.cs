/*
 * Draws a generated code image from Text and/or a raw image from Bitmap, each centred
 * horizontally, and returns the vertical space they used. The code image comes from the
 * ConvertToQrCode delegate, which must be assigned before Print runs whenever Text is set. For
 * Code128 with PureBarcode off, the text is also drawn over the bottom edge of the barcode on a
 * white patch.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Newtonsoft.Json;
using SkiaSharp;

namespace Alvono.Base.PrintObjects
{
    public class PrintLineBitmap : PrintLineBase
    {
        public string Text { get; set; }
        public object Bitmap { get; set; }
        public int Allign { get; set; }
        public string BarcodeType { get; set; }
        public bool PureBarcode { get; set; } = true;
        [JsonIgnore]
        public Func<PrintLineBitmap, Task<SKImage>> ConvertToQrCode { get; set; }
        
        public override async Task<float> Print(SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize)
        {
            var yPosition = y;
            var lineHeight = 0f;

            if (!string.IsNullOrEmpty(Text))
            {
                var image = await ConvertToQrCode(this);

                // Centring: x is half the space left after the image width, so a 200 px image on a
                // 384 px line starts at 92.
                var px = new SKPoint((lineWidth - image.Width) / 2, yPosition);
                
                canvas.DrawImage(image, px, paint);

                yPosition += image.Height;

                lineHeight += image.Height;

                // Both comparisons are lowercase, so "code128" in any letter case matches.
                if (BarcodeType.ToLower() == "code128" || BarcodeType.ToLower() == nameof(ReceiptBarcodeEnum.Code128).ToLower())
                {
                    if (!PureBarcode)
                    {
                        // The shared paint is left centred and black after this block, which
                        // affects anything drawn with it afterwards.
                        paint.TextAlign = SKTextAlign.Center;

                        var width = paint.MeasureText(Text);
                        var height = MeasureHeight(paint);

                        paint.Color = SKColors.White;

                        // The white rectangle ends at the text baseline and starts one FontSpacing
                        // above it, so the label covers the lower part of the barcode rather than
                        // sitting below it.
                        canvas.DrawRect((lineWidth - (width + 4)) / 2, yPosition - height, width + 2, height + 2, paint);

                        paint.Color = SKColors.Black;

                        canvas.DrawText(Text, lineWidth / 2, yPosition, paint);

                        yPosition += 5;

                        lineHeight += 5;
                    }
                }
            }

            if (Bitmap != null)
            {
                // Bitmap must hold a byte[] holding an encoded image; any other type makes this
                // cast throw.
                var image = await GetSkImage((byte[])Bitmap);
                
                var px = new SKPoint((lineWidth - image.Width) / 2, yPosition);
                
                canvas.DrawImage(image, px, null);

                // Half a FontSpacing of extra gap is counted below the raw image.
                lineHeight += image.Height + (MeasureHeight(paint) / 2);
            }

            return lineHeight;
        }
        
        /// <summary>
        /// Decodes synchronously and returns an already completed task.
        /// </summary>
        private static Task<SKImage> GetSkImage(byte[] b)
        {
            var tcs = new TaskCompletionSource<SKImage>();
            var myImage = SKImage.FromBitmap(SKBitmap.Decode(b));
            tcs.TrySetResult(myImage);
            return tcs.Task;
        }
    }
}
