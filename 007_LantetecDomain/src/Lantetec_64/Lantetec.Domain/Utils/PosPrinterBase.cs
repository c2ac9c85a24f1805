/*
 * Base class for receipt-printer drivers. Every text helper (feed, partial, center, right) ends in
 * the abstract PrintNormal that subclasses implement. A character-remapping table can be loaded
 * from a text file. ConvertUnicodeToCodepage then uses it to swap characters before printing. The
 * table, its cached key array and the UseUnicodeConversion flag are shared state. LoadCodePage or
 * SetCodePage rebuilds the array after changing the table, and the conversion relies on the two
 * staying in step. Barcode, image, cut and drawer methods are empty or return fixed values unless
 * overridden.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;

namespace Lantetec.Domain.Utils
{
    public abstract class PosPrinterBase : PosDevice
    {
        public enum PosPrinterStatus
        {
            Ok,
            Error,
            OutOfPaper,
            OffLine,
            PaperLow
        }
        public enum PrintModes
        {
            Normal,
            Double,
            High,
            Reversed,
            Wide,
            Underline,
            Italic,
            DoubleHigh,
            Bold,
            SubScript,
            SuperScript
        }

        public enum PosPrinterBarcodes
        {
            EAN8,
            EAN13,
            CODABAR,
            COD39,
            CODE39 = COD39,
            INTERLEAVED,
            CODE128,
            PDF417,
            CODE128ALFA,
            QRCode
        }

        public enum PrintAlignment
        {
            Normal,
            Center,
            Right
        }

        public const char Singleline = '\x2500';
        public const char Doubleline = '\x2550';
        public const char BoxLeftUpper = '\x250C';
        public const char BoxRightUpper = '\x2510';
        public const char BoxLeftLower = '\x2514';
        public const char BoxRightLower = '\x2518';
        public const char VerticalLine = '\x2502';
        protected PosPrinterStatus posPrinterStatus;
        protected int printWidth;
        protected PrintModes PrintMode;

        protected bool CapTransaction;
        protected bool InTransaction;
        /// <summary>
        /// Maps a character as it appears in text to the character to send instead. Filled by
        /// LoadCodePage through ProcessCodePageLine.
        /// </summary>
        protected Dictionary<char, char> UnicodeToCodepage = new Dictionary<char, char>();
        /// <summary>
        /// Copy of the table keys, used by IndexOfAny to skip lines that need no conversion. It
        /// must be rebuilt whenever the table changes.
        /// </summary>
        protected char[] UnicodeCharacters;
        protected bool UseUnicodeConversion;
        protected bool trailerBitmapSet;


        public abstract void PrintNormal(string Data);

        public bool TrailerBitmapSet
        {
            get { return trailerBitmapSet; }
        }

        /// <summary>
        /// Default line width is 40 characters. The centering and right-alignment helpers use it
        /// until a subclass changes printWidth.
        /// </summary>
        public PosPrinterBase()
        {
            printWidth = 40;
            PrintMode = PrintModes.Normal;
            trailerBitmapSet = false;
        }

        public virtual PosPrinterStatus GetPrinterStatus
        {
            get { return posPrinterStatus; }
        }

        public virtual bool OpenDrawer()
        {
            DeviceLogger("PrinterBase:OpenDrawer");
            return false;
        }

        /// <summary>
        /// Code page 437 empties the table and its key array, so the next conversion call turns
        /// UseUnicodeConversion off. Every other number leaves the table unchanged.
        /// </summary>
        protected void SetCodePage(int Codepage)
        {
            if (Codepage == 437)
            {
                UnicodeToCodepage.Clear();
                BuildUnicodeArray();
            }
        }

        protected void BuildUnicodeArray()
        {
            UnicodeCharacters = new char[UnicodeToCodepage.Keys.Count];
            int i = 0;
            foreach (char unicode in UnicodeToCodepage.Keys)
            {
                UnicodeCharacters[i++] = unicode;
            }
        }

        /// <summary>
        /// Reads the table file line by line. It trims each line and skips lines of two characters
        /// or fewer, and lines starting with "**". Conversion is switched on only after the file
        /// opens. If the file cannot be opened, the previous table stays in place.
        /// BuildUnicodeArray runs after the try block, so the key array matches whatever was loaded
        /// even when reading stops partway.
        /// </summary>
        protected void LoadCodePage(string filename)
        {
            try
            {
                using (StreamReader sr = File.OpenText(filename))
                {
                    UseUnicodeConversion = true;
                    UnicodeToCodepage.Clear();
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line.Length > 2 && line.Substring(0, 2) != "**")
                            ProcessCodePageLine(line);
                    }
                }
            }
            catch (Exception e)
            {
                DeviceLogger($"Error processing codepage {e.Message}");
            }
            BuildUnicodeArray();
        }

        /// <summary>
        /// Parses one "left=right;" entry. It splits at the first '=' and drops everything from the
        /// first ';' after it. Each side is a single literal character or an escape (\x plus 2 or 4
        /// hex digits, or \d plus decimal digits). For example "é=\x82;" maps 'é' to the character
        /// 0x82. A bad line is logged and skipped, and later lines still load.
        /// </summary>
        protected void ProcessCodePageLine(string line)
        {
            try
            {
                string Error = "Invalid codepage line format";
                if (line.IndexOf(";") == -1) throw new Exception(string.Format("{0}, missing ; [{1}]", Error, line));
                if (line.IndexOf("=") == -1) throw new Exception(string.Format("{0}, missing = [{1}]", Error, line));
                // Because the split is at the first '=', a leading '=' would leave the left side
                // empty. A literal '=' is only possible on the right, as in "a==;", or through an
                // escape on the left.
                if (line[0] == '=') throw new Exception(string.Format("{0}, cannot start with = character [{1}]", Error, line));
                String[] values = new String[2];
                int index = line.IndexOf("=");
                values[0] = line.Substring(0, index);
                values[1] = line.Substring(index + 1);
                if (values[1].IndexOf(";") == -1) throw new Exception(string.Format("{0}, missing ; [{1}]", Error, line));
                values[1] = values[1].Substring(0, values[1].IndexOf(';'));
                char UnicodeCharacter;
                char CodePage;
                if ((values[0].Length > 1 && (values[0].Substring(0, 2) == "\\x" || values[0].Substring(0, 2) == "\\d")))
                {
                    UnicodeCharacter = ConvertValueToChar(values[0]);
                }
                else
                {
                    if (values[0].Length != 1) throw new Exception(string.Format("{0}, unicode character invalid [{1}]", Error, line));
                    UnicodeCharacter = values[0][0];
                }
                if ((values[1].Length > 1 && (values[1].Substring(0, 2) == "\\x" || values[1].Substring(0, 2) == "\\d")))
                {
                    CodePage = ConvertValueToChar(values[1]);
                }
                else
                {
                    if (values[1].Length != 1) throw new Exception(string.Format("{0}, unicode character invalid [{1}]", Error, line));
                    CodePage = values[1][0];
                }
                // ESC is refused as a target, so remapped text cannot produce that byte.
                if (CodePage == 0x1b) throw new Exception(string.Format("{0}, the codepage character is ESC (0x1b / 27) [{1}]", Error, line));
                if (UnicodeCharacter != CodePage)
                {
                    // Dictionary.Add throws on a key that is already present. The catch below logs
                    // it, so the first mapping for a character wins.
                    UnicodeToCodepage.Add(UnicodeCharacter, CodePage);
                }
                else throw new Exception(string.Format("{0}, both characters are the same [{1}]", Error, line));
            }
            catch (Exception e)
            {
                DeviceLogger($"Error processing codepage line, {e.Message}");
            }
        }

        /// <summary>
        /// Needs at least a prefix and one digit. Hex takes exactly 2 or 4 digits, so "\xE9" gives
        /// 233. Decimal takes any length that int.Parse accepts, so "\d233" gives the same
        /// character. Every failure is raised as an exception for ProcessCodePageLine to log.
        /// </summary>
        protected char ConvertValueToChar(string stringval)
        {
            if (stringval.Length < 3)
            {
                throw new Exception(string.Format("invalid dec/hex value [{0}]", stringval));
            }
            char charr;
            if (stringval.Substring(0, 2) == "\\x")
            {
                var value = stringval.Substring(2);
                if (value.Length != 2 && value.Length != 4)
                    throw new Exception(string.Format("invalid hex value, should be \\x?? or \\x???? [{0}]", stringval));
                try
                {
                    charr = (char)int.Parse(value, NumberStyles.HexNumber);
                }
                catch
                {
                    throw new Exception(string.Format("Invalid hex value, not in a hexadecimal format [{0}]", stringval));
                }
            }
            else if (stringval.Substring(0, 2) == "\\d")
            {
                try
                {
                    charr = (char)int.Parse(stringval.Substring(2));
                }
                catch
                {
                    throw new Exception(string.Format("Invalid hex value, not in a hexadecimal format [{0}]", stringval));
                }
            }
            else
            {
                throw new Exception(string.Format("Invalid format [{0}]", stringval));
            }
            return charr;
        }

        /// <summary>
        /// Null becomes an empty string. An empty table switches conversion off for later calls.
        /// The IndexOfAny check returns the original string untouched when nothing matches.
        /// Otherwise each mapped character is replaced in place, so the length never changes. With
        /// 'é' mapped to 0x82, "café" becomes "caf" followed by 0x82.
        /// </summary>
        protected string ConvertUnicodeToCodepage(string line)
        {
            if (line == null) return string.Empty;
            if (!UseUnicodeConversion) return line;
            if (UnicodeToCodepage == null || UnicodeToCodepage.Keys.Count == 0)
            {
                UseUnicodeConversion = false;
                return line;
            }
            if (line.IndexOfAny(UnicodeCharacters) == -1)
            {
                return line;
            }
            char[] characterArray = line.ToCharArray();
            for (int i = 0; i < line.Length; i++)
            {
                if (UnicodeToCodepage.ContainsKey(line[i]))
                {
                    characterArray[i] = UnicodeToCodepage[line[i]];
                }
            }
            return new string(characterArray);
        }

        public virtual void PaperCut(bool FullCut)
        {

        }

        public virtual void PrintBarcode(string Data, PosPrinterBarcodes BarcodeType, int Height, bool PrintCaption)
        {
        }

        public virtual bool PrintBarcodeVertical(string Data, PosPrinterBarcodes BarcodeType, int Height, bool PrintCaption)
        {
            return false;
        }

        public virtual void UploadImage(byte[] Data)
        {

        }

        public virtual void UploadImage(string Filename)
        {
        }

        public virtual void UploadImage2(string Filename)
        {
        }

        /// <summary>
        /// Upload an image with index to the local memory (to printhead)
        /// </summary>
        public virtual bool UploadImage(int index, string Filename)
        {
            return true;
        }

        public virtual void PrintImage()
        {
            DeviceLogger("Print base print image");
        }

        public virtual void PrintImage2()
        {
            DeviceLogger("Print base print image 2");
        }

        public virtual void PrintImage(string Filename)
        {
        }

        public virtual void PrintImage(int index)
        {
        }

        public virtual void SetDoublePrintingMode()
        {
            PrintMode = PrintModes.Double;
        }

        public virtual void SetPrintMode(PrintModes PrintMode)
        {
            this.PrintMode = PrintMode;
        }

        public virtual void SetNormalPrintingMode()
        {
            PrintMode = PrintModes.Normal;
        }

        public virtual void ReleaseBuffer()
        {

        }

        public virtual int PrintWidth
        {
            get { return printWidth; }
        }

        public virtual void BeepPrinter()
        {

        }

        /// <summary>
        /// Counts outside 1–99 are ignored. PrintNormal receives Feeds−1 line breaks, so 3 sends
        /// two "\r\n" and 1 sends an empty string. That call is assumed to advance one line by
        /// itself.
        /// </summary>
        public virtual void PrintFeed(int Feeds)
        {
            if (Feeds < 1 || Feeds > 99) return;
            string FeedLines = "";
            for (int i = 0; i < (Feeds - 1); i++)
                FeedLines += "\r\n";

            PrintNormal(FeedLines);
        }

        public virtual void PrintPartial(string Data)
        {
            PrintNormal(Data);
        }

        /// <summary>
        /// Longer text is cut to the width. Shorter text gets printWidth/2 − length/2 leading
        /// spaces: at width 40, a 10-character string gets 20 − 5 = 15. Text of length 38 to 40
        /// passes unchanged. An empty string prints nothing, not even a line.
        /// </summary>
        public virtual void PrintCenter(string Data)
        {
            if (Data.Length == 0)
                return;
            if (Data.Length > printWidth)
            {
                Data = Data.Substring(0, printWidth);
            }
            else if (Data.Length < printWidth - 2)
            {
                Data = "".PadLeft((printWidth / 2) - (Data.Length / 2)) + Data;
            }
            PrintNormal(Data);
        }

        /// <summary>
        /// Right-aligns by left-padding to the full width: at width 40, a 10-character string gets
        /// 30 leading spaces. Longer text is truncated from the right, and empty text prints
        /// nothing.
        /// </summary>
        public virtual void PrintRight(string Data)
        {
            if (Data.Length == 0)
                return;
            if (Data.Length > printWidth)
            {
                Data = Data.Substring(0, printWidth);
            }
            else if (Data.Length < printWidth)
            {
                Data = Data.PadLeft(printWidth);
            }
            PrintNormal(Data);
        }
    }
}
