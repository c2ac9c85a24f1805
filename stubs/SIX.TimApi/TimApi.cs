// Stand-in for the SIX TimApi library: the members that 007's SixPinPadService calls, written from that caller. The
// Terminal reaches the terminal (SixTerminal.cs) over TCP at ConnectionIPString:ConnectionIPPort and speaks one JSON
// object a line: it sends "transaction" (type, amount, currency, POS id) and "cancel"; the terminal answers with "status"
// lines (display content) and one "result" line. Events are raised on the thread that reads the terminal's lines.
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using SIX.TimApi.Constants;

namespace SIX.TimApi.Constants
{
    public enum ConnectionMode { OnFixIp, Broadcast }
    public enum TransactionType { Purchase, Credit, Reversal }
    public enum TransactionStatus { Idle, WaitForCard, Processing, Finished }
}

namespace SIX.TimApi
{
    public class TerminalSettings
    {
        public string TerminalId { get; set; }
        public string ConnectionIPString { get; set; }
        public int ConnectionIPPort { get; set; }
        public ConnectionMode ConnectionMode { get; set; }
    }

    public class Amount
    {
        public Amount(decimal value, string currency) { Value = value; Currency = currency; }
        public decimal Value { get; }
        public string Currency { get; }
    }

    public class TimException : Exception
    {
        public TimException(string errorMessage) : base(errorMessage) { ErrorMessage = errorMessage; }
        public string ErrorMessage { get; }
    }

    public class TerminalStatus
    {
        public TransactionStatus TransactionStatus { get; set; }
        public List<string> DisplayContent { get; set; } = new();
    }

    public class TransactionInformation
    {
        public string TransSeq { get; set; }
        public bool SignatureRequired { get; set; }
        public bool NeedsSignature() => SignatureRequired;
    }

    public class CardData { public string BrandName { get; set; } public string CardNumberPrintable { get; set; } }
    public class PrintData { public string CardholderReceipt { get; set; } public string MerchantReceipt { get; set; } }

    public class TransactionResponse
    {
        public TransactionInformation TransactionInformation { get; set; }
        public CardData CardData { get; set; }
        public PrintData PrintData { get; set; }
    }

    public class Terminal : IDisposable
    {
        public class TransactionCompletedEventArgs : EventArgs
        {
            public TimException TimError { get; set; }
            public TransactionResponse TransactionResponse { get; set; }
        }

        readonly TerminalSettings _settings;
        TcpClient _connection;
        StreamWriter _writer;

        public Terminal(TerminalSettings settings) { _settings = settings; }

        public string PosId { get; set; }
        public string TerminalId => _settings.TerminalId;
        public object TransactionData { get; set; }

        public event EventHandler<TimException> ConnectCompleted;
        public event EventHandler<TerminalStatus> TerminalStatusChanged;
        public event EventHandler<TransactionCompletedEventArgs> TransactionCompleted;

        public void ConnectAsync()
        {
            Task.Run(async () =>
            {
                try
                {
                    _connection = new TcpClient();
                    await _connection.ConnectAsync(_settings.ConnectionIPString, _settings.ConnectionIPPort);
                    _writer = new StreamWriter(_connection.GetStream()) { AutoFlush = true };
                    _ = Task.Run(() => Read(new StreamReader(_connection.GetStream())));
                }
                catch (Exception e)
                {
                    ConnectCompleted?.Invoke(this, new TimException("Connection to the terminal failed: " + e.Message));
                    return;
                }
                ConnectCompleted?.Invoke(this, null);
            });
        }

        public void TransactionAsync(TransactionType type, Amount amount)
        {
            if (_writer == null) throw new TimException("Terminal not connected");
            Send(new JsonObject { ["command"] = "transaction", ["type"] = type.ToString(), ["amount"] = amount.Value, ["currency"] = amount.Currency, ["posId"] = PosId, ["terminalId"] = TerminalId });
        }

        public void Cancel() => Send(new JsonObject { ["command"] = "cancel" });

        void Send(JsonObject message)
        {
            lock (this) _writer?.WriteLine(message.ToJsonString());
        }

        void Read(StreamReader reader)
        {
            try
            {
                for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    var message = JsonNode.Parse(line);
                    if ((string)message["kind"] == "status")
                        TerminalStatusChanged?.Invoke(this, message["status"].Deserialize<TerminalStatus>());
                    else
                        TransactionCompleted?.Invoke(this, new TransactionCompletedEventArgs
                        {
                            TimError = message["error"] is JsonNode error ? new TimException((string)error) : null,
                            TransactionResponse = message["response"]?.Deserialize<TransactionResponse>()
                        });
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        public void Disconnect()
        {
            lock (this) { _writer = null; _connection?.Dispose(); _connection = null; }
        }

        public void Dispose() => Disconnect();
    }
}
