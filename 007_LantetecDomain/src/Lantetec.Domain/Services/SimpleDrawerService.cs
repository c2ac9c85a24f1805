using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    /// <summary>Opens a cash drawer on a USB/serial port with the ESC/POS drawer kick (pin 2, 50 ms on, 500 ms off).</summary>
    public class SimpleDrawerService : IUsbDrawerService
    {
        public Task Open(IUsbDevice usbDevice)
        {
            usbDevice.Write("\u001Bp\u0000\u0019\u00FA");
            return Task.CompletedTask;
        }
    }
}
