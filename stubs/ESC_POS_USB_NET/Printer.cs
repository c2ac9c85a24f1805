// Stand-in for ESC_POS_USB_NET's Printer, written from 003's calls: it collects a document of ESC/POS bytes and sends it
// to the printer device of its name. The device writes what it receives to <folder>/<printer name>.prn, the folder being
// the one the ESC_POS_PRINTER_FOLDER setting (environment) names, else Printers under the app-data folder.
using ESC_POS_USB_NET.Enums;
using ESC_POS_USB_NET.EpsonCommands;

namespace ESC_POS_USB_NET.Enums
{
    public enum PrinterModeState { On, Off }
}

namespace ESC_POS_USB_NET.EpsonCommands
{
    public static class Commands
    {
        public static readonly byte[] LineFeed = { 0x0A };
        public static byte[] PrintMode(byte mode) => new byte[] { 0x1B, 0x21, mode };    // ESC ! n (bit 0: font B, the condensed font)
        public static readonly byte[] FullCut = { 0x1D, 0x56, 0x00 };                     // GS V 0
    }
}

namespace ESC_POS_USB_NET.Printer
{
    public class Printer
    {
        readonly List<byte> _document = new List<byte>();

        public Printer(string printerName, string encoding = "IBM860") { PrinterName = printerName; }

        public string PrinterName { get; }

        public static string DeviceFolder => Environment.GetEnvironmentVariable("ESC_POS_PRINTER_FOLDER")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Printers");

        public void CondensedMode(PrinterModeState state) => Append(Commands.PrintMode((byte)(state == PrinterModeState.On ? 1 : 0)));

        public void Append(byte[] value) => _document.AddRange(value);

        public void NewLines(int lines) { for (var i = 0; i < lines; i++) Append(Commands.LineFeed); }

        public void FullPaperCut() => Append(Commands.FullCut);

        public void Clear() => _document.Clear();

        /// <summary>Sends the document to the printer device.</summary>
        public void PrintDocument()
        {
            var file = Path.Combine(Directory.CreateDirectory(DeviceFolder).FullName, string.Concat(PrinterName.Split(Path.GetInvalidFileNameChars())) + ".prn");
            using var device = new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.Read);
            device.Write(_document.ToArray());
        }
    }
}
