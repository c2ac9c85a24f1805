using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;
using Lantetec.Ticketstorage.PrintEngine;
using SkiaSharp;
using ZXing;

namespace Alvono.Forms.Services
{
    /// <summary>Draws print lines into one PNG of the paper's width (009's PrintObjectsToImageConverter); the platform
    /// draws the barcodes (a QR code square, a Code 128 twice as wide as it is high twice).</summary>
    public abstract class PrintToImageConverter : IPrintConverter
    {
        public byte[] ConvertToImage(List<PrintLineBase> printLines, int printerPaperWidth, int printerFontSize)
        {
            const int size = PrintObjectsToImageConverter.ImageSize;
            return new PrintObjectsToImageConverter().ToImage(printLines, printerPaperWidth, printerFontSize, line =>
            {
                var format = Enum.GetValues<BarcodeFormat>().FirstOrDefault(f => f.ToString().Replace("_", "").Equals(line.BarcodeType, StringComparison.OrdinalIgnoreCase));
                return format == BarcodeFormat.CODE_128 ? ConvertAsync(format, line.Text, size * 2, size / 2) : ConvertAsync(BarcodeFormat.QR_CODE, line.Text, size, size);
            }).Result;
        }

        protected abstract Task<SKImage> ConvertAsync(BarcodeFormat barcodeFormat, string input, int width, int height);
    }
}
