/*
 * Asynchronously opens the cash drawer attached as the given USB device.
 */
using Alvono.Forms.Interfaces;
using System.Threading.Tasks;

namespace Lantetec.Domain.Interfaces
{
    public interface IUsbDrawerService
    {
        Task Open(IUsbDevice usbDevice);
    }
}
