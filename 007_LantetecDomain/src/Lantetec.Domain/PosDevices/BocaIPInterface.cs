/*
 * Sends print data to a BOCA printer over a plain TCP connection. Connect reads "host" or
 * "host:port", opens the socket and sets BocaPrinterStatus. PrintBatch encodes a string and passes
 * it to PrintRaw, which writes the whole buffer to the open stream and reports the outcome through
 * PrintResult and PrintStatusChangedEvent. Connect has to succeed before printing, and Disconnect
 * drops the client so that Connected turns false.
 */
using System;
using System.Net.Sockets;

namespace Lantetec.Domain.PosDevices
{
    /// <summary>A BOCA ticket printer on the network: the print data is sent over TCP to its raw port (9100 unless the address names one).</summary>
    public class BocaIPInterface : IBocaInterfaceLayer
    {
        private TcpClient _client;

        public PosDeviceBocaPrinter.PrinterStatusList BocaPrinterStatus { get; private set; } = PosDeviceBocaPrinter.PrinterStatusList.NotInitialized;
        public PosDeviceBocaPrinter.PrintResults PrintResult { get; private set; } = PosDeviceBocaPrinter.PrintResults.Pending;
        /// <summary>
        /// False both before Connect and after Disconnect, because _client is null then.
        /// </summary>
        public bool Connected => _client?.Connected == true;

        public event PrintStatusChangedDelegate PrintStatusChangedEvent;

        public bool Connect(string ConnectionInfo)
        {
            try
            {
                var parts = ConnectionInfo.Split(':');
                _client = new TcpClient();
                _client.Connect(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 9100);
                BocaPrinterStatus = PosDeviceBocaPrinter.PrinterStatusList.OK;
            }
            catch (Exception)
            {
                BocaPrinterStatus = PosDeviceBocaPrinter.PrinterStatusList.NotConnected;
            }
            return Connected;
        }

        public void Disconnect()
        {
            _client?.Dispose();
            _client = null;
        }

        public PosDeviceBocaPrinter.PrintResults PrintBatch(string Data, int size)
        {
            // ASCII encoding turns every character outside ASCII into '?', so the data reaches the
            // printer as 7-bit text.
            return PrintRaw(System.Text.Encoding.ASCII.GetBytes(Data), size);
        }

        public PosDeviceBocaPrinter.PrintResults PrintRaw(byte[] Buffer, int size)
        {
            try
            {
                // Writes all Buffer.Length bytes; size is passed only to the event and does not
                // limit the write. With no client, the exception lands in the catch as Error.
                _client.GetStream().Write(Buffer, 0, Buffer.Length);
                PrintResult = PosDeviceBocaPrinter.PrintResults.OkLastTicket;
                PrintStatusChangedEvent?.Invoke(size, size, false, false);
            }
            catch (Exception)
            {
                PrintResult = PosDeviceBocaPrinter.PrintResults.Error;
                PrintStatusChangedEvent?.Invoke(0, size, false, true);
            }
            return PrintResult;
        }
    }
}
