/*
 * Sends a receipt image to an ESC/POS USB printer. Print(byte[]) resolves the configured printer
 * name, creates a printer for it and splits the image bytes into parts. It then appends each part
 * centered, feeds paper, cuts and sends the job; every other IPrintService member does nothing.
 * SetLogger must be called before Print, which logs without checking for a logger.
 */
using Alvono.Base.PrintObjects;
using ESC_POS_USB_NET.Printer;
using ESCPOS_NET.Emitters;
using ESCPOS_NET.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.UWP
{
    public class EscPrintService : IPrintService
    {
        private EscUsbPrinterService _usbPrinterService;
        /// <summary>
        /// Static, so it is shared by all instances and survives between jobs; a job with no
        /// resolved name reuses the last printer created.
        /// </summary>
        private static Printer _printer;
        private UWPPrinterResolver _printerResolver;

        ILogService _logService;

        public void SetLogger(ILogService logService)
        {
            _logService = logService;
        }

        public EscPrintService()
        {
            _usbPrinterService = new EscUsbPrinterService();
            _printerResolver = new UWPPrinterResolver();
        }

        public void LineWrap(int lineWrap)
        {
        }

        public void Print(string text, int align = 0)
        {
        }

        public void Print(byte[] bytes)
        {
            var printerName = _printerResolver.GetPrinterName();

            _logService.Information<EscPrintService>("Creating printer: " + (printerName ?? "No printer seelected"));

            if (!string.IsNullOrEmpty(printerName))
            {
                _printer = _usbPrinterService.CreatePrinter(printerName);
            }

            // Prints nothing when no name was resolved and no earlier printer exists.
            if (_printer != null) 
            {
                try
                {
                    _logService.Information<EscPrintService>("Printing on esc printer");
                    var splitter = new UWPReceiptSplitter();
                    // The splitter turns the single image into a list of parts, and each part is
                    // printed as its own image in order.
                    var splitResult = splitter.Split(bytes);

                    var list = splitResult.Result;

                    var epson = new EPSON();

                    foreach(var item in list)
                    {
                        _printer.Append(ByteSplicer.Combine(
                            epson.CenterAlign(),
                            epson.PrintImage(item, false, true)));
                    }
                  
                    //create new lines
                    _printer.NewLines(5);

                    //cut
                    _printer.FullPaperCut();

                    // The appended images, the five feed lines and the cut stay buffered until
                    // this call sends them.
                    _printer.PrintDocument();
                }
                catch (Exception ex)
                {

                    // Failures are logged and not rethrown, so the caller cannot tell a failed
                    // print from a successful one.
                    _logService.Exception<EscPrintService>(ex, false, "Print", "");
                }
                finally
                {
                    // Clearing the shared printer's buffer keeps the content of a failed or
                    // finished job out of the next one.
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
    }
}
