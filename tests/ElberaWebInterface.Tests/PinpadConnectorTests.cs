/*
 * Runs PinpadConnector against an in-process Terminal and checks payments, a refund, a cancel and
 * the service operations. It also checks the error for a port where nothing listens and how
 * MessageParser splits length-prefixed frames. xUnit builds a new instance of this class for each
 * test, so every test gets its own Terminal, and Dispose closes it. Every transaction goes through
 * Run, which collects the display and printer lines and blocks until the connector raises its
 * completion event.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using CaltaVo;
using CaltaVo.Domain;
using ElberaTerminal;
using Xunit;

namespace ElberaWebInterface.Tests
{
    public class PinpadConnectorTests : IDisposable
    {
        /// <summary>
        /// Run connects to whatever port this terminal reports through _terminal.Port, not to the
        /// value passed here.
        /// </summary>
        readonly Terminal _terminal = Terminal.Start(0);

        public void Dispose() => _terminal.Dispose();

        /// <summary>
        /// Display and Printer are the same list objects the event handlers keep appending to, not
        /// copies taken at completion.
        /// </summary>
        record Result(bool Ok, string Error, TransactionInfo Info, uint? TrxSyncNumber, List<string> Display, List<string> Printer);

        /// <summary>
        /// Handlers are attached before start is called, so lines raised while the operation starts
        /// are still captured; a fresh connector is built per call, while the terminal is shared
        /// within the test.
        /// </summary>
        Result Run(Action<PinpadConnector> start)
        {
            var pinpad = new PinpadConnector("POS-1", "127.0.0.1", _terminal.Port);
            List<string> display = new(), printer = new();
            var done = new TaskCompletionSource<Result>();
            pinpad.DisplayEvent += display.AddRange;
            pinpad.PrinterEvent += printer.AddRange;
            // TrySetResult keeps the first completion; a later completion event is ignored instead
            // of throwing.
            pinpad.TransactionCompletedEvent += (ok, err, info, sync) => done.TrySetResult(new Result(ok, err, info, sync, display, printer));
            start(pinpad);
            // Gives the operation at most ten seconds; after that the assertion fails with this
            // message instead of the test hanging.
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(10)), "the transaction did not complete");
            return done.Task.Result;
        }

        [Fact]
        public void ApprovedPaymentCompletesWithCardDataAndReceipt()
        {
            // Amounts are in minor units: 1234 is shown as "12.34 EUR" in the assertions below.
            var r = Run(p => p.StartPayment(1234, "EUR"));

            Assert.True(r.Ok);
            Assert.Equal("476173******0119", r.Info.CardNumber);
            Assert.Equal("VISA", r.Info.CardAppLabel);
            Assert.Equal("000001", r.Info.EP2AuthCode);
            // The terminal is new for this test, so this is the sync number of its first
            // transaction.
            Assert.Equal(1u, r.TrxSyncNumber);
            Assert.Contains("12.34 EUR", r.Display);
            Assert.Contains("Amount 12.34 EUR", r.Printer);
            Assert.Contains("MERCHANT COPY", r.Printer);
        }

        [Fact]
        public void DeclinedPaymentReportsItsError()
        {
            var r = Run(p => p.StartPayment(1099, "EUR"));

            Assert.False(r.Ok);
            // The expected error runs a two-character prefix straight into the message text.
            Assert.Equal("05Transaction declined", r.Error);
            Assert.Contains("DECLINED", r.Printer);
        }

        [Fact]
        public void RefundCompletes()
        {
            var r = Run(p => p.StartRefund(500, "EUR"));

            Assert.True(r.Ok);
            Assert.Contains("REFUND", r.Printer);
            Assert.Equal("476173******0119", r.Info.CardNumber);
        }

        [Fact]
        public void CancelReversesThePaymentAndCompletes()
        {
            // The cancel has to follow a payment on the same terminal, so the payment runs first
            // through its own connector and its result is not checked.
            Run(p => p.StartPayment(2000, "EUR"));

            Assert.True(Run(p => p.StartCancel()).Ok);
        }

        [Theory]
        [InlineData(nameof(PinpadConnector.StartPing))]
        [InlineData(nameof(PinpadConnector.StartBEFinalBalance))]
        [InlineData(nameof(PinpadConnector.StartSIConfig))]
        [InlineData(nameof(PinpadConnector.StartSIInit))]
        public void ServiceOperationCompletes(string operation)
        {
            // The Start methods take no arguments, so Invoke gets null; the call's return value is
            // ignored and only the completion event counts.
            var r = Run(p => typeof(PinpadConnector).GetMethod(operation).Invoke(p, null));

            Assert.True(r.Ok);
        }

        [Fact]
        public void TerminalNotListeningIsNotAccessible()
        {
            // Binding to port 0 and stopping at once yields a loopback port with nothing listening
            // on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The failure surfaces as an exception thrown by StartPing itself, not through the
            // completion event.
            var ex = Assert.Throws<ApplicationException>(() => new PinpadConnector("POS-1", "127.0.0.1", port).StartPing());
            Assert.Equal("Payment app is not accessible!", ex.Message);
        }

        [Fact]
        public void ParserSplitsFramesAndKeepsTheIncompleteRest()
        {
            // Builds a frame as a 4-byte length followed by the UTF-8 body; on a little-endian
            // host, Reverse turns the length big-endian, so "<a/>" gets the prefix 00 00 00 04.
            static byte[] Frame(string xml)
            {
                // "é" takes two bytes in UTF-8, so "<b>é</b>" is 8 characters but 9 bytes; the
                // prefix must count bytes for the parser to find the next frame.
                var body = Encoding.UTF8.GetBytes(xml);
                return BitConverter.GetBytes(body.Length).Reverse().Concat(body).ToArray();
            }

            // The third frame is cut to 6 bytes: its 4-byte prefix plus 2 of the 4 body bytes.
            var data = Frame("<a/>").Concat(Frame("<b>é</b>")).Concat(Frame("<c/>").Take(6)).ToArray();
            var parsed = new MessageParser().Parse(data);

            Assert.True(parsed.IsComplete);
            Assert.Equal(new[] { "<a/>", "<b>é</b>" }, parsed.Messages);
            // The 6 cut bytes come back unparsed, ready to be joined to the next data received.
            Assert.Equal(6, parsed.RemainingBytes.Length);
        }
    }
}
