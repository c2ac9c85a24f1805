using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PrintObjects;
using Lantetec.Domain.Interfaces;
using Lantetec.Ticketstorage.PrintEngine;
using SkiaSharp;

namespace Lantetec.Domain.Services
{
    /// <summary>
    /// The kitchen printers of the location, registered by name with their network address: a kitchen ticket (its print lines,
    /// or the image they were rendered to) goes to the printer as an ESC/POS raster image followed by a cut, over TCP.
    /// </summary>
    public class KitchenPrinterService : IKitchenPrinterService
    {
        private const int PaperWidthMillimeters = 80;
        private readonly Dictionary<string, (string IpAddress, int Port)> _printers = new Dictionary<string, (string, int)>();

        public void RegisterPrinter(string printerName, string ipAddress, int port)
        {
            lock (_printers)
                _printers[printerName] = (ipAddress, port);
        }

        public void UnregisterPrinter(string printerName)
        {
            lock (_printers)
                _printers.Remove(printerName);
        }

        public IList<string> GetPrinters()
        {
            lock (_printers)
                return _printers.Keys.ToList();
        }

        public void Print(string printerName, List<PrintLineBase> printLines)
        {
            var image = new PrintObjectsToImageConverter().ToImage(printLines, PaperWidthMillimeters, ReceiptInfo.DEFAULT_FONT_SIZE,
                barcode => throw new NotSupportedException("A kitchen ticket carries no barcodes")).Result;
            Print(printerName, image);
        }

        public void Print(string printerName, byte[] data)
        {
            (string IpAddress, int Port) printer;
            lock (_printers)
                if (!_printers.TryGetValue(printerName, out printer))
                    throw new InvalidOperationException($"Kitchen printer {printerName} is not registered");

            using var bitmap = SKBitmap.Decode(data) ?? throw new ArgumentException("The kitchen ticket is no image", nameof(data));
            using var client = new TcpClient(printer.IpAddress, printer.Port);
            using var stream = client.GetStream();
            stream.Write(ToEscPos(bitmap));
        }

        /// <summary>ESC @ (initialize), GS v 0 (raster bit image: a dot where the pixel is dark), GS V 66 (feed and cut).</summary>
        private static byte[] ToEscPos(SKBitmap bitmap)
        {
            var widthBytes = (bitmap.Width + 7) / 8;
            using var bytes = new MemoryStream();
            bytes.Write(new byte[] { 0x1B, 0x40, 0x1D, 0x76, 0x30, 0, (byte)(widthBytes % 256), (byte)(widthBytes / 256), (byte)(bitmap.Height % 256), (byte)(bitmap.Height / 256) });
            for (var y = 0; y < bitmap.Height; y++)
            {
                var row = new byte[widthBytes];
                for (var x = 0; x < bitmap.Width; x++)
                {
                    var pixel = bitmap.GetPixel(x, y);
                    if (pixel.Alpha > 127 && pixel.Red * 3 + pixel.Green * 6 + pixel.Blue < 1280)
                        row[x / 8] |= (byte)(0x80 >> (x % 8));
                }
                bytes.Write(row);
            }
            bytes.Write(new byte[] { 0x1D, 0x56, 66, 3 });
            return bytes.ToArray();
        }
    }
}
