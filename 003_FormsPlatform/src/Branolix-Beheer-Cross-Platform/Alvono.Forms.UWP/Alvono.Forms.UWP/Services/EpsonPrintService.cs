/*
 * Prints a raster image on the first device whose name starts with "epson". That device is found
 * with a device watcher and cached for later calls. The image is decoded, scaled to a fixed dot
 * width, thresholded to black and white, and packed into bands of 24 dot rows that are sent as
 * printer commands. Errors while sending are ignored, and the printer buffer is cleared
 * afterwards. The byte-array Print overload is the only member with a body.
 */
using Alvono.Base.PrintObjects;
using Alvono.Forms.Interfaces;

using ESC_POS_USB_NET.EpsonCommands;
using ESC_POS_USB_NET.Enums;
using ESC_POS_USB_NET.Printer;

using SkiaSharp;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Storage;

namespace Alvono.Forms.UWP
{
    public class EpsonPrintService : IPrintService
    {
        public EpsonPrintService()
        {
        }

        public void LineWrap(int lineWrap)
        {
        }

        public void Print(string text, int align = 0)
        {
        }

        /// <summary>
        /// Blocks on the device search, so the first call waits until a matching device is found or
        /// enumeration ends; later calls reuse the cached printer.
        /// </summary>
        public void Print(byte[] bytes)
        {
            var instance = InitPrinter();
            if (instance.Result)
            {
                try
                {
                    _printer.Append(PrintImage(bytes));
                    _printer.PrintDocument();
                }
                catch
                {
                    // Ignore errors
                }
                finally
                {
                    _printer?.Clear();
                }
            }
        }

        public void PrintBarcode(string data, int symbology, int height, int width, int textposition)
        {
        }

        public void PrintColumnsString(string[] colsText, int[] colsWidth, int[] colsAlign)
        {
        }

        public void PrintColumnsText(string[] colsText, int[] colsWidth, int[] colsAlign)
        {
        }

        public void PrintLine(string text, int align = 0)
        {
        }

        public void PrintLines(List<PrintLineBase> lines)
        {
        }

        public void SetAlignment(int alignment)
        {
        }

        public void SetFontName(string typeface)
        {
        }

        public void SetFontSize(float fontSize)
        {
        }

        public void UpdateFirmware()
        {
        }

        /// <summary>
        /// Target image width in printer dots; it is static, so the change InitPrinter makes for
        /// one model applies to every instance and is never reset.
        /// </summary>
        static double MULTIPLIER = 576;

        /// <summary>
        /// Converts the specified image into the format for the printer
        /// </summary>
        /// <param name="imageBytes"></param>
        private byte[] PrintImage(byte[] imageBytes)
        {
            var data = GetBitmapData(SKBitmap.Decode(imageBytes));
            BitArray dots = data.Dots;
            byte[] width = BitConverter.GetBytes(data.Width);

            int offset = 0;
            var s = new MemoryStream();
            var BitImage = new BinaryWriter(s);
            BitImage.Write((char)0x1B);
            BitImage.Write((char)64);
            BitImage.Write((char)0x1b);
            BitImage.Write((char)51);
            BitImage.Write((byte)24);

            // Each pass emits one band of 24 dot rows: for every column, three bytes of eight
            // vertical dots with the top dot in the high bit, so y is offset + 8k + b. Dots past
            // the end of the array print blank, which pads the last band; with a height of 200,
            // the ninth band at offset 192 covers rows 192 to 215, and rows from 200 on are empty.
            while (offset < data.Height)
            {
                BitImage.Write((char)0x1B);
                BitImage.Write((char)'*');
                BitImage.Write((byte)33);
                // The low two bytes of the width, least significant first, as BitConverter lays
                // them out on a little-endian machine.
                BitImage.Write(width[0]);
                BitImage.Write(width[1]);

                for (int x = 0; x < data.Width; ++x)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        byte slice = 0;
                        for (int b = 0; b < 8; ++b)
                        {
                            int y = (((offset / 8) + k) * 8) + b;
                            int i = (y * data.Width) + x;

                            bool v = false;
                            if (i < dots.Length)
                            {
                                v = dots[i];
                            }
                            slice |= (byte)((v ? 1 : 0) << (7 - b));
                        }

                        BitImage.Write(slice);
                    }
                }
                offset += 24;
                BitImage.Write((char)0x0A);
            }

            BitImage.Write((char)0x1b);
            BitImage.Write((char)51);
            BitImage.Write((byte)30);
            BitImage.Flush();

            var bytesArray = s.ToArray();
            BitImage.Dispose();

            return bytesArray;
        }

        private static BitmapData GetBitmapData(SKBitmap bmp)
        {
            int threshold = 127;
            int index = 0;
            // Scale factor that makes the width equal MULTIPLIER; for a 288-by-100 pixel image it
            // is 2.0, giving 576 by 200 dots, and dot (10, 5) samples pixel (5, 2).
            double multiplier = MULTIPLIER / bmp.Width;
            int Height = (int)(bmp.Height * multiplier);
            int Width = (int)(bmp.Width * multiplier);
            BitArray dots = new BitArray(Width * Height);

            for (int y = 0; y < Height; ++y)
            {
                for (int x = 0; x < Width; ++x)
                {
                    int xx = (int)(x / multiplier);
                    int yy = (int)(y / multiplier);
                    SKColor color = bmp.GetPixel(xx, yy);
                    // Weighted luminance; a dot prints black when this falls below the threshold,
                    // so pure red gives 76 and prints black while white gives about 255 and stays
                    // blank.
                    int i =  (int)( color.Red * 0.3 + color.Green * 0.59 + color.Blue * 0.11);
                    dots[index] = (i < threshold);
                    index++;
                }
            }

            return new BitmapData()
            {
                Dots = dots,
                Height = (int)(bmp.Height * multiplier),
                Width = (int)(bmp.Width * multiplier)
            };
        }

        private ESC_POS_USB_NET.Printer.Printer _printer;


        /// <summary>
        /// Returns true at once when a printer is cached; otherwise it completes on the first
        /// device whose name starts with "epson", or when enumeration finishes, reporting whether a
        /// printer was created.
        /// </summary>
        private Task<bool> InitPrinter()
        {
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
            if (_printer != null)
            {
                return Task.FromResult(true);
            }

            DeviceWatcher watcher = DeviceInformation.CreateWatcher();
            watcher.Added += (s, e) =>
            {
                if (e.Name.ToLowerInvariant().StartsWith("epson"))
                {
                    // Creates the printer in condensed mode and stops watching, so only the first
                    // matching device is used.
                    _printer = new ESC_POS_USB_NET.Printer.Printer(e.Name, "IBM860");
                    _printer.CondensedMode(PrinterModeState.On);
                    if (e.Name.ToLower().StartsWith("epson tm-t88v"))
                    {
                        MULTIPLIER = 500;
                    }
                    watcher.Stop();
                    taskCompletionSource.TrySetResult(_printer != null);
                }
            };
            watcher.EnumerationCompleted += (s, e) =>
            {
                taskCompletionSource.TrySetResult(_printer != null);
            };
            watcher.Start();

            return taskCompletionSource.Task;
        }
    }
}
