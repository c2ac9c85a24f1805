// Stand-in for a CCV payment terminal (a device) as 007's EftDevice (CCVXMLCTAP, SocketConnector) reaches it: OPI XML in
// the IXRetail namespace, each message framed by its length in 4 bytes (big-endian). The POS connects to this terminal
// (channel 0) and sends a CardServiceRequest; the terminal connects back to the POS's own port (channel 1) for its
// DeviceRequests (cashier display, printer), and ends with a CardServiceResponse on channel 0. It answers from the request:
// the customer presents a card after CardWait; an amount ending in 99 cents is declined (OverallResult Failure), any other
// payment or refund is approved with the card circuit, an approval code and a receipt (amount, currency, request id) on the
// POS's printer. An AbortRequest on another connection while the terminal waits for the card ends the transaction as
// Aborted. TicketReprint prints the last receipt again.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace CcvTerminal
{
    public sealed class CcvTerminal : IDisposable
    {
        static readonly XNamespace Ns = "http://www.nrf-arts.org/IXRetail/namespace";
        readonly TcpListener _listener = new(IPAddress.Loopback, 0);
        readonly int _posPort;
        TaskCompletionSource<bool> _aborted = new();
        string[] _lastReceipt;
        int _approvals;

        /// <summary>How long the customer takes to present the card.</summary>
        public TimeSpan CardWait { get; set; } = TimeSpan.FromMilliseconds(100);
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <param name="posPort">the port on 127.0.0.1 where the POS takes the terminal's device requests</param>
        public CcvTerminal(int posPort)
        {
            _posPort = posPort;
            _listener.Start();
            _ = Accept();
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); } catch { return; }
                _ = Task.Run(async () => { using (client) await Serve(client.GetStream()); });
            }
        }

        static async Task<XElement> Read(NetworkStream stream)
        {
            var length = new byte[4];
            await stream.ReadExactlyAsync(length);
            var body = new byte[(length[0] << 24) | (length[1] << 16) | (length[2] << 8) | length[3]];
            await stream.ReadExactlyAsync(body);
            return XElement.Parse(Encoding.ASCII.GetString(body));
        }

        static async Task Write(NetworkStream stream, XElement message)
        {
            var body = Encoding.ASCII.GetBytes(message.ToString(SaveOptions.DisableFormatting));
            // length and body in one write: the POS reads a message from one receive
            await stream.WriteAsync(new[] { (byte)(body.Length >> 24), (byte)(body.Length >> 16), (byte)(body.Length >> 8), (byte)body.Length }.Concat(body).ToArray());
        }

        async Task Serve(NetworkStream stream)
        {
            var request = await Read(stream);
            var type = (string)request.Attribute("RequestType");
            XElement Response(string result, params object[] content) => new(Ns + "CardServiceResponse",
                new XAttribute("RequestType", type), new XAttribute("WorkstationID", (string)request.Attribute("WorkstationID") ?? ""),
                new XAttribute("RequestID", (string)request.Attribute("RequestID") ?? ""), new XAttribute("OverallResult", result), content);
            if (type == "AbortRequest")
            {
                await Write(stream, Response(_aborted.TrySetResult(true) ? "Success" : "Failure"));
                return;
            }
            using var pos = new TcpClient();
            await pos.ConnectAsync(IPAddress.Loopback, _posPort);
            var device = pos.GetStream();
            if (type == "TicketReprint")
            {
                if (_lastReceipt != null) await Output(device, request, "Printer", _lastReceipt);
                await Write(stream, Response(_lastReceipt != null ? "Success" : "Failure"));
                return;
            }
            var totalAmount = request.Element(Ns + "TotalAmount");
            var amount = decimal.Parse(totalAmount?.Value ?? "0", CultureInfo.InvariantCulture);
            var currency = (string)totalAmount?.Attribute("Currency");
            _aborted = new TaskCompletionSource<bool>();
            await Output(device, request, "CashierDisplay", "PRESENT CARD", $"{currency} {amount:0.00}");
            if (await Task.WhenAny(_aborted.Task, Task.Delay(CardWait)) == _aborted.Task)
            {
                await Output(device, request, "CashierDisplay", "TRANSACTION ABORTED", "");
                await Write(stream, Response("Aborted"));
                return;
            }
            _aborted.TrySetResult(false);
            if (amount * 100 % 100 == 99)
            {
                await Output(device, request, "CashierDisplay", "DECLINED", "NOT AUTHORISED");
                await Write(stream, Response("Failure"));
                return;
            }
            var approval = (Interlocked.Increment(ref _approvals) + 200000).ToString();
            _lastReceipt = ["CCV TERMINAL", type == "PaymentRefund" ? "REFUND" : "PAYMENT", "MAESTRO", $"{currency} {amount.ToString("0.00", CultureInfo.InvariantCulture)}",
                "Request " + (string)request.Attribute("RequestID"), "Approval " + approval, "APPROVED"];
            await Output(device, request, "Printer", _lastReceipt);
            await Write(stream, Response("Success",
                new XElement(Ns + "Terminal", new XAttribute("TerminalID", "CCV00001"), new XAttribute("STAN", approval)),
                new XElement(Ns + "Tender", new XElement(Ns + "TotalAmount", new XAttribute("Currency", currency ?? ""), amount.ToString(CultureInfo.InvariantCulture)),
                    new XElement(Ns + "Authorisation", new XAttribute("CardCircuit", "MAESTRO"), new XAttribute("ApprovalCode", approval)))));
        }

        /// <summary>A DeviceRequest to the POS with text lines for one of its devices; waits for its DeviceResponse.</summary>
        static async Task Output(NetworkStream device, XElement request, string target, params string[] lines)
        {
            await Write(device, new XElement(Ns + "DeviceRequest", new XAttribute("RequestType", "Output"),
                new XAttribute("WorkstationID", (string)request.Attribute("WorkstationID") ?? ""), new XAttribute("RequestID", (string)request.Attribute("RequestID") ?? ""),
                new XElement(Ns + "Output", new XAttribute("OutDeviceTarget", target), lines.Select(l => new XElement(Ns + "TextLine", l)))));
            await Read(device);
        }

        public void Dispose() => _listener.Stop();
    }
}
