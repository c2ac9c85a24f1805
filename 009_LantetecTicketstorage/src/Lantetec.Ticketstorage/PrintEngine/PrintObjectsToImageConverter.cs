/*
 * Renders a list of print lines onto one paper-wide raster image and returns it encoded. Paper
 * width in millimetres is converted to canvas units. Each line is handed to a PrinterFactory,
 * which draws it and reports how far the cursor moves down. The canvas is then cropped to the
 * final cursor position. A fresh default paint is created after every line because the printers
 * change its size, alignment, colour and effects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Alvono.Base.PrintObjects;
using SkiaSharp;
using Lantetec.Ticketstorage.PrintEngine.Printers;

namespace Lantetec.Ticketstorage.PrintEngine
{
    public class PrintObjectsToImageConverter
    {
        /// <summary>
        /// An 80 mm paper gives 8 × 64 = 512 units of width.
        /// </summary>
        public const int UnitsPerCentimeter = 64;
        public const int ImageSize = 200;
        public float MeasureLineWidth(int printerPaperWidthMillimeters) //Converts printer paper width to supported skia paper width "Pixels"
        {
            return ((float)printerPaperWidthMillimeters / 10) * UnitsPerCentimeter;
        }
        public Task<byte[]> ToImage(List<PrintLineBase> printLines, int printerPaperWidthMillimeters, int printerFontSize,
            Func<PrintLineBitmap, Task<SKImage>> convertToQrCode, bool supportColors = false)
        {
            var tcs = new TaskCompletionSource<byte[]>();
            byte[] bytes = null;
            var paint = BasePrinter.CreateDefaultPaint(printerFontSize);
            var paperWidth = MeasureLineWidth(printerPaperWidthMillimeters);
            // Starting one font spacing down leaves room for the first text line, whose baseline
            // is drawn at y.
            var currentY = paint.FontSpacing;
            // The surface uses a fixed height, and the snapshot is later cropped to currentY rows
            // so the unused space is dropped.
            int height = 100000;
            // Without colour support the surface is 8-bit grayscale, one byte per pixel.
            using (var surface = SKSurface.Create(new SKImageInfo((int)paperWidth, height, supportColors?SKColorType.Rgba8888:SKColorType.Gray8, SKAlphaType.Premul)))
            {
                var canvas = surface.Canvas;
                canvas.Clear(SKColors.White);
                var printerFactory = new PrinterFactory(convertToQrCode);
                foreach (var printLine in printLines)
                {
                    // Print returns the height the line used. Result blocks until a bitmap line's
                    // image conversion completes.
                    currentY += printerFactory.Print(printLine, canvas, paint, currentY, paperWidth, printerFontSize).Result;
                    paint.Dispose();
                    paint = BasePrinter.CreateDefaultPaint(printerFontSize);
                }

                canvas.Flush();
                using (var skImage = surface.Snapshot())
                using (var skImageTrimmed = skImage.Subset(SKRectI.Create(0,0, (int)paperWidth, (int)currentY)))
                using (var data = skImageTrimmed.Encode())
                {
                    bytes = data.ToArray();
                    tcs.TrySetResult(bytes);
                    canvas.Dispose();
                    skImage.Dispose();
                    skImageTrimmed.Dispose();
                    data.Dispose();
                }
            }

            // The task is already completed here, so awaiting it returns at once.
            return tcs.Task;
        }
    }
}
