/*
 * Lists the serial ports present on the machine and wraps each port name in a UsbDevice that talks
 * to it through System.IO.Ports.SerialPort. Enumeration opens each device only long enough to read
 * its port name. Reading and writing go directly to the wrapped device, which must have been
 * opened first.
 */
using Alvono.Forms.Interfaces;
using System.Collections.Generic;
using System.IO.Ports;
using System;
using System.Threading.Tasks;

using Windows.Devices.Enumeration;
using Windows.Devices.SerialCommunication;
using Windows.Storage.Streams;

using System.Linq;

namespace Alvono.Forms.UWP
{
    public class UwpUsbService : IUsbService
    {
        public IUsbDevice GetUsbDevice(string name)
        {
            return null;
        }

        /// <summary>
        /// Each entry is an unopened UsbDevice. The caller must call Open before Read or Write.
        /// </summary>
        public async Task<IList<IUsbDevice>> GetUsbDevices()
        {
            var devices = await GetDevices();
            return devices.Select(n => (IUsbDevice)new UsbDevice(n)).ToList();
        }

        public string Read(IUsbDevice device)
        {
            return device.Read();
        }

        public void Write(IUsbDevice device, string data)
        {
            device.Write(data);
        }

        async Task<IList<string>> GetDevices()
        {
            // Finds every device that matches the serial device selector.
            var allDevices = await DeviceInformation.FindAllAsync(SerialDevice.GetDeviceSelector());
            List<string> usbDevices = new List<string>();

            foreach (DeviceInformation device in allDevices)
            {
                SerialDevice serialDevice = await SerialDevice.FromIdAsync(device.Id);
                // FromIdAsync can return null, for example when the device is in use or access is
                // denied, and such devices are left out of the list.
                if (serialDevice != null)
                {
                    var portName = serialDevice.PortName;
                    usbDevices.Add(portName);
                    serialDevice.Dispose();
                }
            }
            // Port names are returned in sorted order, so the list order stays the same from call
            // to call.
            return usbDevices.OrderBy(p => p).ToList();
        }
    }

    public class UsbDevice : IUsbDevice, IDisposable
    {
        /// <summary>
        /// Stays null until Open runs, so Read or Write before Open throws NullReferenceException.
        /// </summary>
        private SerialPort _serialPort;

        public string Name { get; set; }

        public UsbDevice(string name)
        {
            Name = name;
        }

        public void Dispose()
        {
            _serialPort?.Dispose();
        }

        /// <summary>
        /// Uses no parity and the given number of data bits. Exceptions from opening the port
        /// propagate to the caller.
        /// </summary>
        public void Open(int baudRate, int bits)
        {
            try
            {
                _serialPort = new SerialPort(Name, baudRate, Parity.None, bits);
                _serialPort.Open();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ReadLine blocks until the port's newline sequence arrives or the port's read timeout
        /// expires.
        /// </summary>
        public string Read()
        {
            return _serialPort.ReadLine();
        }

        public void Write(string data)
        {
            _serialPort.Write(data);
        }

        public void PermissionGranted()
        {
        }
    }
}
