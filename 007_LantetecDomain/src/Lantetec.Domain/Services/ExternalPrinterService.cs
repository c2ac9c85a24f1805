/*
 * Turns receipt print-line objects and raw images into ESC/POS byte commands and sends them to a
 * network receipt printer. The printer's IP address and port come from the printer manager
 * service. PrintLines converts text, empty lines, columns, QR codes and bitmaps into byte arrays,
 * joins them, writes them in one go, then sends a partial cut after feeding three lines. Text is
 * laid out for a fixed width of 42 characters and encoded with the encoding chosen at
 * construction. The string-based print, barcode, alignment, font and firmware members throw
 * NotSupportedException, and nothing is sent when no address or a port of zero or less is
 * configured.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alvono.Base.Common.Enums;
using Alvono.Forms.Interfaces;
using ESCPOS_NET;
using ESCPOS_NET.Emitters;
using ESCPOS_NET.Utilities;
using Xamarin.Forms;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    public class ExternalPrinterService : IPrintService
    {
        /// <summary>
        /// Appended by StrToBytes to every text line, so each converted string ends in a line feed.
        /// </summary>
        private const char NEWLINE = '\n';
        /// <summary>
        /// Set once in InitEncoding; every text and QR conversion goes through it.
        /// </summary>
        private Encoding _dstEncoding;
        private readonly ILogService _logService;
        private readonly IExternalPrinterManagerService _externalPrinterManagerService;

        public ExternalPrinterService(ILogService logService, IExternalPrinterManagerService externalPrinterManagerService)
        {
            this._logService = logService;
            _externalPrinterManagerService = externalPrinterManagerService;
            InitEncoding();
        }

        private void InitEncoding()
        {
            try
            {
                // macOS and Android get UTF-8 and every other platform gets code page 1250. A
                // failure here is logged rather than thrown, so construction still completes.
                _dstEncoding = Device.RuntimePlatform == Device.macOS || Device.RuntimePlatform == Device.Android ? Encoding.UTF8 : Encoding.GetEncoding(1250);
                _logService?.Debug<ExternalPrinterService>(this, "Encoding done", nameof(InitEncoding));
            }
            catch (System.Exception ex)
            {
                _logService?.Exception<ExternalPrinterService>(this, ex, false, nameof(InitEncoding));
            }

        }

        public void LineWrap(int lineWrap)
        {
            throw new System.NotSupportedException();
        }

        public void Print(string text, int align = 0)
        {
            throw new System.NotSupportedException();
        }

        public void PrintBarcode(string data, int symbology, int height, int width, int textposition)
        {
            throw new System.NotSupportedException();
        }

        public void PrintColumnsString(string[] colsText, int[] colsWidth, int[] colsAlign)
        {
            throw new System.NotSupportedException();
        }

        public void PrintColumnsText(string[] colsText, int[] colsWidth, int[] colsAlign)
        {
            throw new System.NotSupportedException();
        }

        public void PrintLine(string text, int align = 0)
        {
            throw new System.NotSupportedException();
        }

        public void PrintLines(List<Alvono.Base.PrintObjects.PrintLineBase> lines)
        {
            // Public entry for receipt lines; all the work happens in the private list overload of
            // Print.
            Print(lines);
        }

        public void SetAlignment(int alignment)
        {
            throw new System.NotSupportedException();
        }

        public void SetFontName(string typeface)
        {
            throw new System.NotSupportedException();
        }

        public void SetFontSize(float fontSize)
        {
            throw new System.NotSupportedException();
        }

        public void UpdateFirmware()
        {
            throw new System.NotSupportedException();
        }

        public void Print(byte[] data)
        {
            // The configuration is read on every call, so a changed address or port applies to the
            // next print without rebuilding the service.
            var cp=_externalPrinterManagerService.GetPrinterConfiguration();
            var ip=cp.PrinterIpAdress;
            var port=cp.PrinterPort;
            if(!string.IsNullOrEmpty(ip)&& port>0)
            {
                using (var printer = new NetworkPrinter(ip, port, true))
                {
                    // The image is centred and printed through the library's EPSON emitter in one
                    // write, followed by a separate cut after feeding three lines.
                    var emitter = new ESCPOS_NET.Emitters.EPSON();
                    printer.Write(
                        ByteSplicer.Combine(
                            emitter.CenterAlign(),
                            emitter.PrintImage(data, false, false, maxWidthDots: -1, imageType: 1)
                        )
                    );

                    printer.Write(PartialCutAfterFeed(3));
                }
            }
        }

        /// <summary>
        /// Characters per printed line at normal size; every padding and column width below is
        /// computed from it.
        /// </summary>
        private const int LINE_WIDTH = 42;

        private void Print(List<Alvono.Base.PrintObjects.PrintLineBase> printLines)
        {
            // Commands collect here in print order and are joined into one buffer for a single
            // write to the printer.
            var printLinesList = new List<byte[]>();
            var cp=_externalPrinterManagerService.GetPrinterConfiguration();
            var ip=cp.PrinterIpAdress;
            var port=cp.PrinterPort;
            if(!string.IsNullOrEmpty(ip)&& port>0)
            {
                using (var printer = new NetworkPrinter(ip, port))
                {
                    foreach (var item in printLines)
                    {
                        switch (item)
                        {
                            case Alvono.Base.PrintObjects.PrintLineEmpty lineEmpty:
                                // Each count adds one line holding just the line feed; a count of
                                // zero or less adds nothing.
                                for (int i = 1; i <= lineEmpty.Count; i++)
                                {
                                    printLinesList.Add(StrToBytes(string.Empty));
                                }
                                break;
                            case Alvono.Base.PrintObjects.PrintLineBitmap lineBitmap:
                                // A bitmap line with no image is printed as a QR code of its Text;
                                // otherwise the image is expected as a byte array.
                                if (null == lineBitmap.Bitmap)
                                {
                                    printLinesList.AddRange(PrintQrCode(lineBitmap.Text));
                                }
                                else
                                {
                                    printLinesList.AddRange(PrintBytes(lineBitmap.Bitmap as byte[]));
                                }

                                break;
                            case Alvono.Base.PrintObjects.PrintLineText lineText:
                                // Plain Text takes precedence and is sent as is, with none of the
                                // style, size or layout handling below.
                                if (!string.IsNullOrEmpty(lineText.Text))
                                {
                                    printLinesList.Add(StrToBytes(lineText.Text));
                                }
                                else
                                {
                                    //Set style
                                    var style = CalculatePrintStyle(lineText);
                                    // Style, size and line spacing are queued before the layout
                                    // checks, so they stay in the list even when a later continue
                                    // skips the line.
                                    printLinesList.Add(SetStyles(style));
                                    var size = CalculateFontSize(lineText);
                                    printLinesList.Add(SetSize(size));
                                    printLinesList.Add(SetLineSpacing(60));
                                    string lineContent;
                                    // Lengths are measured on trimmed text, so parts holding only
                                    // whitespace count as empty when the layout is chosen.
                                    var lenLeft = lineText.Left?.Text?.Trim().Length ?? 0;
                                    var lenRight = lineText.Right?.Text?.Trim().Length ?? 0;
                                    var lenCenter = lineText.Center?.Text?.Trim().Length ?? 0;
                                    // With no centre text, the layout depends on which sides have
                                    // text. Right text alone is right-aligned to 42 characters,
                                    // left text alone is padded to 42, and no text at all skips
                                    // the line.
                                    if (lenCenter == 0)
                                    {
                                        if (lenLeft == 0)
                                        {
                                            if (lenRight == 0)
                                            {
                                                continue;
                                            }

                                            //right
                                            lineContent = string.Format($"{{0, {LINE_WIDTH}}}", lineText.Right?.Text ?? "");
                                        }
                                        else if (lenRight == 0)
                                        {
                                            //Left
                                            lineContent = string.Format($"{{0, -{LINE_WIDTH}}}", lineText.Left?.Text ?? "");
                                        }
                                        else
                                        {
                                            //Left and right
                                            var maxLeftWidth = 29;
                                            // The left field is as wide as the left text, up to 29
                                            // characters, and the right field takes the rest. For
                                            // example, "Total" (5 characters) gives a left width
                                            // of 5 and a right width of 37, so the right text ends
                                            // at column 42.
                                            if (lineText.Left.Text.Length < maxLeftWidth)
                                            {
                                                maxLeftWidth = lineText.Left.Text.Length;
                                            }

                                            var maxRightWidth = LINE_WIDTH - maxLeftWidth;
                                            lineContent = string.Format($"{{0, -{maxLeftWidth}}}{{1, {maxRightWidth}}}", lineText.Left != null ? lineText.Left.Text : "", lineText.Right != null ? lineText.Right.Text : "");
                                        }
                                    }
                                    else if (lenCenter > 0 && lenLeft == 0 && lenRight == 0)
                                    {
                                        // Centre-only text uses the printer's centre alignment
                                        // instead of padding; alignment is reset to left after the
                                        // line is queued.
                                        printLinesList.Add(new byte[] { Cmd.ESC, Chars.Alignment, 1 });
                                        lineContent = lineText.Center.Text;
                                    }
                                    else if (lenLeft > 0 && lenCenter == 0 && lenRight == 0)
                                    {
                                        lineContent = lineText.Left.Text;
                                    }
                                    else
                                    {
                                        //Left, center and right
                                        var width = 16;
                                        // Left and Centre are each left-aligned in 16 characters,
                                        // and the third field, 42 - 32 = 10 characters wide,
                                        // right-aligns the Right text.
                                        var maxCenterWidth = LINE_WIDTH - (2 * width);
                                        lineContent = string.Format($"{{0, -{width}}}{{1, -{width}}}{{2, {maxCenterWidth}}}", lineText.Left != null ? lineText.Left.Text : "", lineText.Center != null ? lineText.Center.Text : "", lineText.Right != null ? lineText.Right.Text : "");
                                    }

                                    if (string.IsNullOrEmpty(lineContent))
                                    {
                                        continue;
                                    }

                                    printLinesList.Add(StrToBytes(lineContent));
                                    // Alignment is reset to left after every composed line, so
                                    // centring from the centre-only case does not carry over to
                                    // the next line.
                                    printLinesList.Add(new byte[] { Cmd.ESC, Chars.Alignment, 0 });
                                }
                                break;
                            case Alvono.Base.PrintObjects.PrintLineColumns lineColumns:
                                // The row count comes from the first column, and each column's
                                // width comes from the Width percentage of its first cell: a Width
                                // of 50 gives (int)(42 * 0.5) = 21 characters.
                                for (int i = 0; i < lineColumns.Columns[0].Count; i++)  // rows
                                {
                                    var row = new StringBuilder();
                                    for (int j = 0; j < lineColumns.Columns.Count; j++)  // columns
                                    {
                                        var c = lineColumns.Columns[j][i];
                                        var calcAlign = (int)((decimal)LINE_WIDTH * (lineColumns.Columns[j][0].Width / 100M));

                                        if (c.TextAlign == Alvono.Base.PrintObjects.TextAlign.Left)
                                        {
                                            // A negative width in the composite format pads on the
                                            // right, so a left-aligned cell is formatted with {0,
                                            // -21} and any other cell is right-aligned in 21.
                                            calcAlign *= -1;
                                        }
                                        var alignment = string.Format("{{{0}, {1}}}", 0, calcAlign);
                                        row.Append(string.Format(alignment, c.Text));
                                    }
                                    printLinesList.Add(StrToBytes(row.ToString()));
                                }
                                break;
                        }
                    }

                    var data = Combine(printLinesList);

                    printer.Write(data);

                    // The partial cut with a three-line feed is written separately after the
                    // content.
                    printer.Write(PartialCutAfterFeed(3));
                }
            }
        }

        /// <summary>
        /// The first present part among Left, Center and Right decides the style. Any font type
        /// other than Normal prints bold, and a line with no parts prints normal.
        /// </summary>
        private PrintStyle CalculatePrintStyle(Alvono.Base.PrintObjects.PrintLineText printLineText)
        {
            var fontType = Alvono.Base.PrintObjects.FontType.Normal;
            if (null != printLineText.Left)
            {
                fontType = printLineText.Left.FontType;
            }
            else if (null != printLineText.Center)
            {
                fontType = printLineText.Center.FontType;
            }
            else if (null != printLineText.Right)
            {
                fontType = printLineText.Right.FontType;
            }

            if (fontType != Alvono.Base.PrintObjects.FontType.Normal)
            {
                return PrintStyle.Bold;
            }

            return PrintStyle.None;
        }

        /// <summary>
        /// Uses the same part order as the style. Sizes below 36 print normal, 36 to 39 double and
        /// 40 or more triple, so 38 gives x2Size; with no part present the size is normal.
        /// </summary>
        private FontSizes CalculateFontSize(Alvono.Base.PrintObjects.PrintLineText printLineText)
        {
            int? fontSize=null;
            if (null != printLineText.Left)
            {
                fontSize = printLineText.Left.FontSize;
            }
            else if (null != printLineText.Center)
            {
                fontSize = printLineText.Center.FontSize;
            }
            else if (null != printLineText.Right)
            {
                fontSize = printLineText.Right.FontSize;
            }

            if (null != fontSize)
            {
                if (fontSize < 36)
                {
                    return FontSizes.Normal;
                }

                if (fontSize < 40)
                {
                    return FontSizes.x2Size;
                }

                return FontSizes.x3Size;
            }

            return FontSizes.Normal;
        }

        private byte[] Combine(List<byte[]> byteArrays)
        {
            var builder = new ByteArrayBuilder();

            foreach (var bytes in byteArrays)
            {
                builder.Append(bytes);
            }

            return builder.ToArray();
        }

        /// <summary>
        /// The line count is cast to a byte and sent as the last byte of the cut command.
        /// </summary>
        private byte[] PartialCutAfterFeed(int lineCount) =>
            new byte[] { Cmd.GS, Ops.PaperCut, Functions.PaperCutPartialCutWithFeed, (byte)lineCount };

        /// <summary>
        /// The text plus a line feed is converted from UTF-16 to the encoding chosen in
        /// InitEncoding.
        /// </summary>
        private byte[] StrToBytes(string text) => Encoding.Convert(Encoding.Unicode, _dstEncoding, Encoding.Unicode.GetBytes(text + NEWLINE));

        /// <summary>
        /// Packs the width multiplier into the high four bits and the height multiplier into the
        /// low four: wm 2 and hm 2 give 16 * 1 + 1 = 17.
        /// </summary>
        private byte[] SetSize(byte wm, byte hm) => new byte[3] { Cmd.GS, Chars.SizeMode, (byte)(16 * (wm - 1) + (hm - 1)) };

        private byte[] SetSize(FontSizes size)
        {
            byte cmdSize = 0;
            // The value fills the same third byte that the two-argument overload computes; Normal
            // and any size not listed send 0.
            switch (size)
            {
                case FontSizes.x2Size:
                    cmdSize = 34;
                    break;

                case FontSizes.x3Size:
                    cmdSize = 68;
                    break;

                case FontSizes.x4Size:
                    cmdSize = 102;
                    break;

                case FontSizes.x5Size:
                    cmdSize = 136;
                    break;

                case FontSizes.x6Size:
                    cmdSize = 170;
                    break;

                case FontSizes.x7Size:
                    cmdSize = 204;
                    break;

                case FontSizes.x8Size:
                    cmdSize = 238;
                    break;

                default:
                    cmdSize = 0;
                    break;
            }

            return new byte[3] { Cmd.GS, Chars.SizeMode, cmdSize };
        }

        private byte[] SetStyles(PrintStyle style)
        {
            return new byte[3] { Cmd.ESC, Chars.StyleMode, (byte)style };
        }

        /// <summary>
        /// The dot count is cast to a byte, so only values from 0 to 255 reach the printer
        /// unchanged.
        /// </summary>
        private byte[] SetLineSpacing(int lineSpaceDots) => new byte[3] { Cmd.ESC, Whitespace.LineSpacingInDots, (byte)lineSpaceDots };

        private string PadBoth(string str, int length)
        {
            // The missing width is split with any odd space on the right. For example, "ab" padded
            // to 7 leaves 5 spaces, pads left to 5 / 2 + 2 = 4 characters, then pads right to 7,
            // giving "  ab   ".
            int spaces = length - str.Length;
            int padLeft = spaces / 2 + str.Length;
            return str.PadLeft(padLeft).PadRight(length);
        }

        #region QRCODE
        private List<byte[]> PrintQrCode(string qrData)
        {
            List<byte[]> printList = new List<byte[]>();
            // The QR text uses the same encoding as receipt text, but without the line feed that
            // StrToBytes adds.
            byte[] bytes = Encoding.Convert(Encoding.Unicode, _dstEncoding, Encoding.Unicode.GetBytes((string)qrData));
            // The stored length is the encoded byte count plus 3, sent as two bytes with the low
            // byte first: for 300 bytes of data, len is 303, units is 1 and tenths is 47.
            var len = bytes.Length + 3;
            var units = (byte)(len / 256);
            var tenths = (byte)(len - (256 * units));

            byte[] margin = new byte[] { 0x1b, 0x61, 1 };
            byte[] size = new byte[] { 0x1b, 0x3d, 1 };
            byte[] unable = new byte[] { 0x1d, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 0x32, 0x00 };
            byte[] model = new byte[] { 0x1d, 0x28, 0x6b, 0x04, 0x00, 0x31, 0x41, 0x32, 0x00 };
            byte[] size1 = new byte[] { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x43, 0x05 };
            byte[] size2 = new byte[] { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x45, 0x30 };
            byte[] store = new byte[] { 0x1d, 0x28, 0x6b, tenths, units, (byte)0x31, (byte)0x50, (byte)0x30 };
            byte[] content = bytes;
            byte[] footer = new byte[] { 0x1d, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30 };
            printList.Add(margin);
            printList.Add(size);
            printList.Add(model);
            printList.Add(unable);
            printList.Add(size1);
            printList.Add(size2);
            printList.Add(store);
            printList.Add(content);
            printList.Add(footer);
            // Alignment is reset to left after the QR code so following lines are not centred.
            printList.Add(new byte[] { Cmd.ESC, Chars.Alignment, 0 });
            return printList;
        }
        #endregion


        #region Bitmap

        /// <summary>
        /// Does the same centred image printing as the public byte-array Print, but returns the
        /// commands for the shared buffer and resets alignment to left afterwards.
        /// </summary>
        private List<byte[]> PrintBytes(byte[] bytesToPrint)
        {
            List<byte[]> printList = new List<byte[]>();
            var emitter = new ESCPOS_NET.Emitters.EPSON();
            printList.Add(emitter.CenterAlign());
            printList.Add(emitter.PrintImage(bytesToPrint, false, false, maxWidthDots: -1, imageType: 1));
            printList.Add(new byte[] { Cmd.ESC, Chars.Alignment, 0 });
            return printList;
        }

        #endregion
    }
}
