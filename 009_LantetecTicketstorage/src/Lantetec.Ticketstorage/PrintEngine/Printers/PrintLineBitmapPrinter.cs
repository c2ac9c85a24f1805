/*
 * Draws a bitmap print line: an optional image generated from the line's text, which may be
 * captioned, followed by an optional decoded picture. Both images are centred horizontally. The
 * returned height is the sum of what was drawn, so the caller can move down.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.PrintObjects;
using SkiaSharp;

namespace Lantetec.Ticketstorage.PrintEngine.Printers
{
    public class PrintLineBitmapPrinter : BasePrinterGeneric<PrintLineBitmap>
    {
        /// <summary>
        /// Set by PrinterFactory. It turns the line into an image and is called only when the line
        /// has text.
        /// </summary>
        public Func<PrintLineBitmap, Task<SKImage>> ConvertToQrCode { get; set; }
        public override async Task<float> Print(PrintLineBitmap printObject, SKCanvas canvas, SKPaint paint, float y, float lineWidth, int defaultFontSize)
        {
            float yPosition = y;
            float lineHeight = 0f;
            if (!string.IsNullOrEmpty(printObject.Text))
            {
                SKImage image = await ConvertToQrCode(printObject);
                // Centring: on 512-unit paper a 200-wide image is placed at x = 156.
                SKPoint pos = new SKPoint((lineWidth - image.Width) / 2f, yPosition);
                canvas.DrawImage(image, pos, paint);
                yPosition += image.Height;
                lineHeight += image.Height;
                // The barcode type is compared without regard to case, against both "code128" and
                // the enum name.
                if (printObject.BarcodeType.ToLower() == "code128" || printObject.BarcodeType.ToLower() == ReceiptBarcodeEnum.Code128.ToString().ToLower())
                {
                    if (!printObject.PureBarcode)
                    {
                        paint.TextAlign = SKTextAlign.Center;
                        var textWidth = paint.MeasureText(printObject.Text);
                        var textHeight = MeasureHeight(paint);
                        paint.Color = SKColors.White;
                        // Blanks a box slightly wider than the text and one font spacing tall,
                        // ending at the image's lower edge, so the centred caption is drawn on
                        // white.
                        canvas.DrawRect((lineWidth - (textWidth + 4)) / 2, yPosition - textHeight, textWidth + 2, textHeight + 2, paint);
                        paint.Color = SKColors.Black;
                        canvas.DrawText(printObject.Text, lineWidth / 2, yPosition, paint);
                        yPosition += 5f;
                        lineHeight += 5f;
                    }
                }

            }
            if(printObject.Bitmap != null)
            {
                // Bitmap is cast to a byte array and decoded from its encoded form. The picture is
                // drawn below any code image, at yPosition.
                SKImage data = await GetSkImage((byte[])printObject.Bitmap);
                SKPoint pos = new SKPoint((lineWidth - data.Width) / 2f, yPosition);
                canvas.DrawImage(data, pos);
                // Adds half a font spacing of space below the picture.
                lineHeight += data.Height + MeasureHeight(paint) / 2f;
            }
            return lineHeight;
        }
        /// <summary>
        /// Decodes synchronously and wraps the result in an already completed task.
        /// </summary>
        static Task<SKImage> GetSkImage(byte[] b)
        {
            var tcs = new TaskCompletionSource<SKImage>();
            SKImage toReturn = SKImage.FromBitmap(SKBitmap.Decode(b));
            tcs.TrySetResult(toReturn);
            return tcs.Task;
        }

    }
}
