// Stand-in for ESCPOS_NET's NetworkPrinter and its command bytes, written from 007's ExternalPrinterService: the bytes go over
// TCP to the printer at ip:port (a printer stand-in, or any raw port 9100 printer).
using System.Net.Sockets;

namespace ESCPOS_NET
{
    public class NetworkPrinter : IDisposable
    {
        private readonly TcpClient _client;

        public NetworkPrinter(string ipAddress, int port, bool reconnectOnTimeout = false)
        {
            _client = new TcpClient(ipAddress, port);
        }

        public void Write(params byte[][] arrays)
        {
            var stream = _client.GetStream();
            foreach (var bytes in arrays)
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            stream.Flush();
        }

        public void Dispose() => _client.Dispose();
    }
}

namespace ESCPOS_NET.Emitters
{
    public static class Cmd
    {
        public const byte ESC = 0x1B;
        public const byte GS = 0x1D;
    }

    public static class Chars
    {
        public const byte StyleMode = 0x21;    // ESC !
        public const byte Alignment = 0x61;    // ESC a
        public const byte SizeMode = 0x21;     // GS !
    }

    public static class Ops
    {
        public const byte PaperCut = 0x56;     // GS V
    }

    public static class Functions
    {
        public const byte PaperCutPartialCutWithFeed = 0x42; // GS V 66 n
    }

    public static class Whitespace
    {
        public const byte LineSpacingInDots = 0x33; // ESC 3 n
    }
}
