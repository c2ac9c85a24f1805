/*
 * USB access in two layers: a disposable named device opened with baud rate and bit count,
 * notified of granted permission and read or written as strings, and a service that lists devices
 * asynchronously, finds one by name and reads or writes through it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    public interface IUsbDevice : System.IDisposable
    {
        string Name { get; set; }
        void Open(int baudRate, int bits);
        void PermissionGranted();

        void Write(string data);

        string Read();
    }

    public interface IUsbService
    {
        Task<IList<IUsbDevice>> GetUsbDevices();
        IUsbDevice GetUsbDevice(string name);

        void Write(IUsbDevice device, string data);

        string Read(IUsbDevice device);
    }
}
