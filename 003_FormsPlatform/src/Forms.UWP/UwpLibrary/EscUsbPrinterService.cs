/*
 * Finds candidate receipt printers among the Windows devices and builds ESC/POS USB printer
 * objects for a chosen name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.SerialCommunication;
using ESC_POS_USB_NET.Printer;
using ESC_POS_USB_NET.Enums;
using ESCPOS_NET.Emitters;
using Windows.Devices.Enumeration;
using ESCPOS_NET.Utilities;

namespace Alvono.Forms.UWP
{
    public class EscUsbPrinterService
    {
        public async Task<IEnumerable<string>> GetPrinters() 
        {
            List<string> devices = new List<string>();

            var collection = await Windows.Devices.Enumeration.DeviceInformation.FindAllAsync();

            foreach (DeviceInformation di in collection)
            {
                // Only the start of the name is matched, in any letter case, so any device whose
                // name begins with epson or dpt qualifies, and devices sharing a name are listed
                // once.
                if(di.Name.ToLowerInvariant().StartsWith("epson") || 
                    di.Name.ToLowerInvariant().StartsWith("dpt"))
                {
                    if(!devices.Contains(di.Name))
                        devices.Add(di.Name);
                }
            }

            return devices;
        }

        public Printer CreatePrinter(string name)
        {
            // Each printer uses the IBM860 code page and starts in condensed mode.
            var printer = new ESC_POS_USB_NET.Printer.Printer(name, "IBM860");
                    printer.CondensedMode(ESC_POS_USB_NET.Enums.PrinterModeState.On);

            return printer;
        }

        public static double EPSON_MULTIPLIER = 500;
    }
}
