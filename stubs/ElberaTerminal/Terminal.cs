// Stand-in for the Elbera payment terminal, the device that 006's PinpadConnector talks to.
// A plain TCP server on 127.0.0.1: frames are a 4-byte big-endian length + UTF-8 XML, roots in the
// vcs-pos (http://www.elbera.com/pos) or vcs-device (http://www.elbera.com/device) namespace, children unqualified.
// It answers each request from what it carries:
//   financialTrxRequest: a displayNotification, a printerNotification whose receipt shows the amount and currency
//     it was sent, then a financialTrxResponse with the card data of the card below (approved).
//     DECLINE RULE: an amount ending in 99 cents is declined: errorNotification 05 "Transaction declined"
//     (the printerNotification then holds the cardholder receipt only).
//   reversalRequest: reversalResponse for the last approved transaction; errorNotification 06 when there is none.
//   pingRequest, beFinalBalanceRequest, siConfigRequest, siInitRequest: their responses.
// Run: dotnet run --project stubs/ElberaTerminal -- <port>; tests start it in-process with Terminal.Start(0).
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace ElberaTerminal
{
    public sealed class Terminal : IDisposable
    {
        static readonly XNamespace Pos = "http://www.elbera.com/pos", Device = "http://www.elbera.com/device";

        // The card presented at the stand-in and the terminal's own identity.
        const string CardNumber = "476173******0119", CardExpDate = "2812", CardAppId = "A0000000031010",
            CardAppLabel = "VISA", AcquirerId = "00000000001", TerminalId = "ST000001";

        static readonly Dictionary<string, string> Currencies = new() { ["978"] = "EUR", ["756"] = "CHF", ["840"] = "USD", ["826"] = "GBP" };

        readonly TcpListener _listener;
        uint _seqCnt;
        XElement _lastTrx;
        uint _lastSeqCnt;

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        Terminal(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
        }

        public static Terminal Start(int port)
        {
            var terminal = new Terminal(port);
            _ = terminal.AcceptLoop();
            return terminal;
        }

        public static void Main(string[] args)
        {
            using var terminal = Start(int.Parse(args[0]));
            Console.WriteLine($"Elbera terminal stand-in listening on 127.0.0.1:{terminal.Port}");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose() => _listener.Stop();

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; } // stopped
                _ = Serve(client);
            }
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                try
                {
                    while (await ReadFrame(stream) is { } request)
                    {
                        List<XElement> answers;
                        lock (_listener) answers = Answer(request).ToList();
                        foreach (var answer in answers)
                            await WriteFrame(stream, answer);
                    }
                }
                catch (IOException) { } // the POS closes the socket when the transaction is complete
            }
        }

        static async Task<XElement> ReadFrame(NetworkStream stream)
        {
            var header = new byte[4];
            if (await stream.ReadAtLeastAsync(header, 4, throwOnEndOfStream: false) < 4)
                return null;
            var body = new byte[BinaryPrimitives.ReadUInt32BigEndian(header)];
            await stream.ReadExactlyAsync(body);
            return XElement.Parse(Encoding.UTF8.GetString(body));
        }

        static async Task WriteFrame(NetworkStream stream, XElement message)
        {
            var body = Encoding.UTF8.GetBytes(message.ToString(SaveOptions.DisableFormatting));
            var frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteUInt32BigEndian(frame, (uint)body.Length);
            body.CopyTo(frame, 4);
            await stream.WriteAsync(frame);
        }

        IEnumerable<XElement> Answer(XElement request)
        {
            switch (request.Name.LocalName)
            {
                case "financialTrxRequest": return Transaction(request.Element("trxData"));
                case "reversalRequest": return [Reversal()];
                case "pingRequest": return [Message(Pos, "pingResponse")];
                case "beFinalBalanceRequest": return [Message(Pos, "beFinalBalanceResponse", new XElement(Pos + "trxSyncNumber", _seqCnt))];
                case "siConfigRequest": return [Message(Pos, "siConfigResponse")];
                case "siInitRequest": return [Message(Pos, "siInitResponse")];
                default: return [Error("01", "Unknown request " + request.Name.LocalName)];
            }
        }

        IEnumerable<XElement> Transaction(XElement trx)
        {
            var amount = (ulong)trx.Element("amount");
            var code = (string)trx.Element("currency");
            var amountText = $"{amount / 100}.{amount % 100:D2} {Currencies.GetValueOrDefault(code, code)}";
            var kind = (int)trx.Element("transactionType") == 4 ? "REFUND" : "PURCHASE";
            var declined = amount % 100 == 99;

            var result = new List<XElement>
            {
                Message(Device, "displayNotification", new XElement("display",
                    new XElement("line", kind), new XElement("line", amountText), new XElement("line", declined ? "Declined" : "Approved")))
            };
            var receipt = string.Join("\n", "ELBERA TERMINAL", kind, "Amount " + amountText, "Card " + CardNumber, declined ? "DECLINED" : "APPROVED");
            result.Add(Message(Device, "printerNotification", new XElement("cardholderReceipt", receipt),
                declined ? null : new XElement("merchantReceipt", receipt + "\nMERCHANT COPY")));
            if (declined)
            {
                result.Add(Error("05", "Transaction declined"));
                return result;
            }

            _seqCnt++;
            (_lastTrx, _lastSeqCnt) = (trx, _seqCnt);
            result.Add(Message(Pos, "financialTrxResponse",
                new XElement("ep2AuthResponseCode", "00"),
                new XElement("ep2AuthResult", 0),
                new XElement("ep2AuthCode", _seqCnt.ToString("D6")),
                new XElement("ep2TrmId", TerminalId),
                new XElement("ep2TrxSeqCnt", _seqCnt),
                new XElement("trxResult", 0),
                new XElement("amountAuth", amount),
                new XElement("amountAuthCurr", code),
                CardData(),
                new XElement("trxSyncNumber", _seqCnt)));
            return result;
        }

        XElement Reversal()
        {
            if (_lastTrx == null)
                return Error("06", "No transaction to reverse");
            var trx = _lastTrx;
            _lastTrx = null;
            _seqCnt++;
            return Message(Pos, "reversalResponse",
                new XElement("ep2TrmId", TerminalId),
                new XElement("ep2TrxSeqCnt", _seqCnt),
                new XElement("ep2TrxSeqCntOrigTrx", _lastSeqCnt),
                new XElement("ep2TrxTypeExtOrigTrx", (int)trx.Element("transactionType")),
                new XElement("amountRev", (ulong)trx.Element("amount")),
                new XElement("amountRevCurr", (string)trx.Element("currency")),
                CardData());
        }

        static object[] CardData() =>
        [
            new XElement("cardNumber", CardNumber),
            new XElement("cardExpDate", CardExpDate),
            new XElement("cardAppLabel", CardAppLabel),
            new XElement("cardAppId", CardAppId),
            new XElement("transactionTime", DateTime.Now.ToString("s")),
            new XElement("acquirerId", AcquirerId),
        ];

        static XElement Error(string code, string text) =>
            Message(Pos, "errorNotification", new XElement("errorCode", code), new XElement("errorText", text));

        static XElement Message(XNamespace ns, string name, params object[] content) =>
            new(ns + name, new XAttribute(XNamespace.Xmlns + (ns == Pos ? "vcs-pos" : "vcs-device"), ns), content);
    }
}
