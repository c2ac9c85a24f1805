/*
 * The base for Boca ticket printers, which builds a ticket as ASCII command text in the PrintData
 * byte buffer. CurrentTemplate holds one format string per field. The field setters and Set
 * methods insert a value into their entry and append the result, but only when that entry is
 * non-empty, so fields the template lacks add nothing. Call order fixes byte order: NewTicket,
 * then the fields, then FinilizeTicket adds the drawing and closing commands. NewBatch and
 * DeleteBatch throw away the buffer and reset the counters, while sending data and releasing
 * batches are left to subclasses.
 */
using System;
using System.Collections.Generic;
using Lantetec.Domain.Data;
using Lantetec.Domain.Utils;

namespace Lantetec.Domain.PosDevices
{
    public abstract class PosDeviceBocaPrinter : PosDevice
    {
        public PrinterStatusList PrinterStatus;

        /// <summary>
        /// MaxWidth is the wrap width that ProductInfo and InfoText pass to TextWrapper.
        /// </summary>
        protected internal class TemplateInfo
        {
            public int MaxWidth;
            public int MaxLines;
            public string Text;
        }

        /// <summary>
        /// The string members are composite format strings. Most take the value as {0}. ProductInfo
        /// and InfoText take wrapped lines as {0} to {9}, TicketCount takes {0} as the current
        /// number and {1} as the total, and Image takes {0} as the byte length.
        /// </summary>
        protected internal class BocaTemplate
        {
            public string InitializeCommand { get; set; }
            public string DrawingCommands { get; set; }
            public string Barcode1 { get; set; }
            public string Barcode2 { get; set; }
            public TemplateInfo ProductInfoFormatting;
            public string ProductInfo { get; set; }
            public string ProductSubInfo { get; set; }
            public TemplateInfo InfoTextFormatting;
            public int InfoTextTop { get; set; }
            public int IntoTextLeft { get; set; }
            public int InfoTextFontHeight { get; set; }
            public int InfoTextTextWidth { get; set; }
            public string ValidText { get; set; }
            public string InfoText { get; set; }
            public string TicketCount { get; set; }
            public string Image { get; set; }
            public string ClosingCommands { get; set; }

            public string PlaceHolder1 { get; set; }
            public string PlaceHolder2 { get; set; }
            public string PlaceHolder3 { get; set; }
            public string PlaceHolder4 { get; set; }
            public string PlaceHolder5 { get; set; }
            public string PlaceHolder6 { get; set; }
            public string PlaceHolder7 { get; set; }
            public string PlaceHolder8 { get; set; }
            public string PlaceHolder9 { get; set; }
            public string PlaceHolder10 { get; set; }
        }

        public enum PrinterStatusList
        {
            NotInitialized,
            OutOfPaper,
            PaperJam,
            NotConnected,
            OK
        }

        public enum BarcodeType
        {
            EAN13,
            CODE128,
            INTERLEAVED,
            CODE39,
            UPC,
            QR,
            /// <summary>
            /// QRCODE has the same value as QR, so GetBarcodeExt treats both alike.
            /// </summary>
            QRCODE = QR
        }

        protected BocaTemplate CurrentTemplate;

        /// <summary>
        /// The base returns false and leaves the template as the constructor set it.
        /// </summary>
        public virtual bool LoadTemplate(string TemplateFile)
        {
            return false;
        }

        public event BocaPrinterProgressDelegate PrinterProgressEvent;

        protected int BatchTicketsPrinted { get; set; }

        protected int BatchNumberOfTickets { get; set; }

        /// <summary>
        /// Collects the bytes of every ticket in the current batch until NewBatch replaces it.
        /// </summary>
        protected List<byte> PrintData = new List<byte>();

        public enum PrintResults
        {
            Pending,
            Error,
            Ok,
            OkLastTicket,
            OutOfPaper,
            PaperJam
        }

        public PosDeviceBocaPrinter()
        {
            // Empty strings make every IsNullOrEmpty guard skip its field until a template is
            // loaded. Image is not set and so stays null, which also skips it.
            CurrentTemplate = new BocaTemplate()
            {
                InitializeCommand = string.Empty,
                DrawingCommands = string.Empty,
                Barcode1 = string.Empty,
                Barcode2 = string.Empty,
                ProductInfo = string.Empty,
                ProductSubInfo = string.Empty,
                ValidText = string.Empty,
                InfoText = string.Empty,
                TicketCount = string.Empty,
                ClosingCommands = string.Empty,
                PlaceHolder1 = string.Empty,
                PlaceHolder2 = string.Empty,
                PlaceHolder3 = string.Empty,
                PlaceHolder4 = string.Empty,
                PlaceHolder5 = string.Empty,
                PlaceHolder6 = string.Empty,
                PlaceHolder7 = string.Empty,
                PlaceHolder8 = string.Empty,
                PlaceHolder9 = string.Empty,
                PlaceHolder10 = string.Empty
            };

            PrintData = new List<byte>();
        }

        /// <summary>
        /// Appends InitializeCommand only when the template has DrawingCommands; otherwise the
        /// ticket starts with no command.
        /// </summary>
        public virtual void NewTicket()
        {
            // It is allowed not to send any commands; LoadTemplate might not have loaded one
            //
            if (!string.IsNullOrEmpty(CurrentTemplate.DrawingCommands))
            {
                PrintData.AddRange(System.Text.Encoding.ASCII.GetBytes(CurrentTemplate.InitializeCommand));
            }
        }

        /// <summary>
        /// Must come after the field setters, since the drawing and closing commands are appended
        /// behind the field data already in PrintData.
        /// </summary>
        public void FinilizeTicket()
        {
            // It is allowed not to send any commands; LoadTemplate might not have loaded one
            //
            if (!string.IsNullOrEmpty(CurrentTemplate.DrawingCommands))
            {
                PrintData.AddRange(System.Text.Encoding.ASCII.GetBytes(CurrentTemplate.DrawingCommands));
            }

            // It is also not required to send a command to end the page
            if (!string.IsNullOrEmpty(CurrentTemplate.ClosingCommands))
            {
                PrintData.AddRange(System.Text.Encoding.ASCII.GetBytes(CurrentTemplate.ClosingCommands));
            }
        }

        public virtual void PrintTicket(bool PaperCut)
        {
        }

        public virtual void PrintRaw(byte[] Buffer)
        {
        }

        protected void FinalizeBatch()
        {
        }

        /// <summary>
        /// The base sends nothing and reports Ok.
        /// </summary>
        public virtual PrintResults ReleaseBatch()
        {
            return PrintResults.Ok;
        }

        public virtual void DeleteBatch()
        {
            NewBatch();
        }

        /// <summary>
        /// Replaces PrintData with a new list and zeroes both batch counters.
        /// </summary>
        protected void NewBatch()
        {
            PrintData = new List<byte>();
            BatchNumberOfTickets = 0;
            BatchTicketsPrinted = 0;
        }

        /// <summary>
        /// Write-only. A null value throws on Replace inside TranslateSpecialCharacters whenever
        /// the template entry is present.
        /// </summary>
        public string ProductSubInfo
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.ProductSubInfo))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.ProductSubInfo, TranslateSpecialCharacters(value))));
                }
            }
        }

        /// <summary>
        /// Writes the template header with the byte count, then the raw bytes unconverted; for a
        /// 1200-byte image, {0} becomes "1200". A null array throws on Length.
        /// </summary>
        public byte[] Image
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.Image))
                {
                    PrintData.AddRange(
                       System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.Image, value.Length)));
                    PrintData.AddRange(value);
                }
            }
        }

        /// <summary>
        /// PlaceHolder1 to PlaceHolder10 all follow this pattern, each with its own template entry.
        /// </summary>
        public string PlaceHolder1
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.PlaceHolder1))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.PlaceHolder1, TranslateSpecialCharacters(value))));
                }
            }
        }

        public string PlaceHolder2
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.PlaceHolder2))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.PlaceHolder2, TranslateSpecialCharacters(value))));
                }
            }
        }

        public string PlaceHolder3
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.PlaceHolder3))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.PlaceHolder3, TranslateSpecialCharacters(value))));
                }
            }
        }

        public string PlaceHolder4
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.PlaceHolder4))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.PlaceHolder4, TranslateSpecialCharacters(value))));
                }
            }
        }

        public string PlaceHolder5
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.PlaceHolder5))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.PlaceHolder5, TranslateSpecialCharacters(value))));
                }
            }
        }

        public string PlaceHolder6
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.PlaceHolder6))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.PlaceHolder6, TranslateSpecialCharacters(value))));
                }
            }
        }

        public string PlaceHolder7
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.PlaceHolder7))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.PlaceHolder7, TranslateSpecialCharacters(value))));
                }
            }
        }

        public string PlaceHolder8
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.PlaceHolder8))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.PlaceHolder8, TranslateSpecialCharacters(value))));
                }
            }
        }

        public string PlaceHolder9
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.PlaceHolder9))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.PlaceHolder9, TranslateSpecialCharacters(value))));
                }
            }
        }

        public string PlaceHolder10
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.PlaceHolder10))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.PlaceHolder10, TranslateSpecialCharacters(value))));
                }
            }
        }

        /// <summary>
        /// A null check skips the call when nobody subscribed. Exceptions thrown by handlers are
        /// logged through DeviceLogger and not rethrown into the printing code.
        /// </summary>
        protected void TriggerTicketPrintedEvent(int TicketCount, int BatchCount, bool OutOfPaper, bool Completed, bool Disconnected)
        {
            try
            {
                if (PrinterProgressEvent != null)
                {
                    PrinterProgressEvent(TicketCount, BatchCount, OutOfPaper, Completed, Disconnected);
                }
            }
            catch (Exception e)
            {
                DeviceLogger(string.Format("Error BocaPrinterEvent {0} {1}", e.Message, e.StackTrace));
            }
        }

        /// <summary>
        /// Wraps the data in the delimiters of its symbology. QR "ABC" gives "{ABC}", because the
        /// doubled braces are escapes, and CODE128 "ABC" gives "^ABC^". EAN13 needs exactly 13
        /// characters, or an ApplicationException is thrown: "4006381333931" becomes
        /// "4J006381K333931L". Any type not listed returns the input unchanged.
        /// </summary>
        protected string GetBarcodeExt(BarcodeType barcodetype, string Barcode)
        {
            switch (barcodetype)
            {
                case BarcodeType.QR:
                    Barcode = string.Format("{{{0}}}", Barcode);
                    break;

                case BarcodeType.CODE128:
                    Barcode = string.Format("^{0}^", Barcode);
                    break;

                case BarcodeType.CODE39:
                    Barcode = string.Format("*{0}*", Barcode);
                    break;

                case BarcodeType.EAN13:
                    if (Barcode.Length != 13)
                    {
                        throw new ApplicationException("Invalid EAN13 barcode");
                    }
                    else
                    {
                        Barcode = string.Format("{0}J{1}K{2}L", Barcode.Substring(0, 1), Barcode.Substring(1, 6), Barcode.Substring(7, 6));
                    }
                    break;

                case BarcodeType.UPC:
                    Barcode = string.Format("{0}L", Barcode);
                    break;

                case BarcodeType.INTERLEAVED:
                    Barcode = string.Format(":{0}:", Barcode);
                    break;
            }

            return Barcode;
        }

        /// <summary>
        /// Only "&lt;" is replaced, each one by the fixed sequence below; "&gt;", "{" and "}" pass
        /// through. The value goes in as a format argument, not as the format, so its braces do not
        /// break string.Format.
        /// </summary>
        private string TranslateSpecialCharacters(string Source)
        {
            // In Boca megen { } en < > niet gebruikt worden in tekst
            // Dus tijdelijk omzetten naar unieke karakter zodat later kan worden omgezet naar {
            return Source.Replace("<", "<CD{><{CD<>");
        }

        /// <summary>
        /// The barcode is converted, and EAN13 length checked, only when the template has a
        /// Barcode1 entry. SetBarcode2 works the same way.
        /// </summary>
        public void SetBarcode1(BarcodeType barcodetype, string Barcode)
        {
            if (!string.IsNullOrEmpty(CurrentTemplate.Barcode1))
            {
                Barcode = GetBarcodeExt(barcodetype, Barcode);
                PrintData.AddRange(System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.Barcode1, Barcode)));
            }
        }

        public void SetBarcode2(BarcodeType barcodetype, string Barcode)
        {
            if (!string.IsNullOrEmpty(CurrentTemplate.Barcode2))
            {
                Barcode = GetBarcodeExt(barcodetype, Barcode);
                PrintData.AddRange(
                    System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.Barcode2, Barcode)));
            }
        }

        /// <summary>
        /// With a template entry of "{0}/{1}", a call with 2 and 5 appends "2/5".
        /// </summary>
        public void SetTicketCount(int CurrentTicketNumber, int ticketCount)
        {
            if (!string.IsNullOrEmpty(CurrentTemplate.TicketCount))
            {
                PrintData.AddRange(
                    System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.TicketCount, CurrentTicketNumber, ticketCount)));
            }
        }

        public string ValidText
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.ValidText))
                {
                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.ValidText, TranslateSpecialCharacters(value))));
                }
            }
        }

        /// <summary>
        /// Wraps the translated text and pads the list to at least 10 entries, so format items {0}
        /// to {9} always have an argument. With 2 wrapped lines, 8 empty strings are added. A
        /// template referring to an index above the line count after padding would make
        /// string.Format throw.
        /// </summary>
        public string ProductInfo
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.ProductInfo))
                {
                    string valReplaced = TranslateSpecialCharacters(value);

                    if (CurrentTemplate.ProductInfoFormatting == null)
                    {
                        // The default of width 20 is stored in the template, so later calls reuse
                        // it.
                        CurrentTemplate.ProductInfoFormatting = new TemplateInfo { MaxLines = 0, MaxWidth = 20 };
                    }

                    var lines = TextWrapper.WrapText(valReplaced, CurrentTemplate.ProductInfoFormatting.MaxWidth, CurrentTemplate.ProductInfoFormatting.MaxWidth);

                    while (lines.Count < 10)
                    {
                        lines.Add(string.Empty);
                    }

                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.ProductInfo, lines.ToArray())));
                }
            }
        }

        /// <summary>
        /// Works like ProductInfo, but with InfoTextFormatting and the InfoText entry.
        /// </summary>
        public string InfoText
        {
            set
            {
                if (!string.IsNullOrEmpty(CurrentTemplate.InfoText))
                {
                    string valReplaced = TranslateSpecialCharacters(value);

                    if (CurrentTemplate.InfoTextFormatting == null)
                    {
                        CurrentTemplate.InfoTextFormatting = new TemplateInfo { MaxLines = 0, MaxWidth = 20 };
                    }

                    List<string> Lines = TextWrapper.WrapText(valReplaced, CurrentTemplate.InfoTextFormatting.MaxWidth, CurrentTemplate.InfoTextFormatting.MaxWidth);

                    while (Lines.Count < 10)
                    {
                        Lines.Add(string.Empty);
                    }

                    PrintData.AddRange(
                        System.Text.Encoding.ASCII.GetBytes(string.Format(CurrentTemplate.InfoText, Lines.ToArray())));
                }
            }
        }
    }
}
