/*
 * Asynchronously reads a nullable decimal weight from a given USB device.
 */
using Alvono.Forms.Interfaces;
using System.Threading.Tasks;

namespace Lantetec.Domain.Interfaces
{
    public interface IScaleService
    {
        Task<decimal?> GetWeight(IUsbDevice usbDevice);
    }
}
