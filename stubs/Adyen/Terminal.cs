// Stand-in for an Adyen payment terminal (a device) and its local Terminal API, which the library stand-in reaches at
// https://<terminal-ip>:8443/nexo/. It listens on 127.0.0.1 with a certificate it issues itself and answers each Nexo
// request from what it carries:
// - PaymentRequest: the customer presents a card after CardWait; an amount ending in 99 cents is declined (Refusal), any
//   other is approved (a refund when PaymentData says Refund) with the card data, an approval code and the cashier and
//   customer receipts built from the request (amount, currency, transaction id). An AbortRequest that names the payment's
//   ServiceID while it waits for the card ends it as Aborted.
// - TransactionStatusRequest: the state of the payment with the named ServiceID (in progress, not found, or its response).
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Adyen.Model.Nexo;
using Adyen.Service;

namespace Adyen.StandIn
{
    public sealed class AdyenTerminal : IDisposable
    {
        public const string Issuer = "CN=Adyen stand-in terminal";
        readonly TcpListener _listener;
        readonly X509Certificate2 _certificate;
        readonly ConcurrentDictionary<string, (TaskCompletionSource<bool> Aborted, PaymentResponse Response)> _payments = new();
        int _approvals;

        /// <summary>How long the customer takes to present the card.</summary>
        public TimeSpan CardWait { get; set; } = TimeSpan.FromMilliseconds(100);
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public AdyenTerminal(int port = 8443)
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest(Issuer, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            _certificate = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            _ = Accept();
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); } catch { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            using (var tls = new SslStream(client.GetStream()))
            {
                try
                {
                    await tls.AuthenticateAsServerAsync(_certificate);
                    var reader = new StreamReader(tls, Encoding.UTF8);
                    int length = 0;
                    for (var line = await reader.ReadLineAsync(); !string.IsNullOrEmpty(line); line = await reader.ReadLineAsync())
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line[15..].Trim());
                    var body = new char[length];
                    for (int read = 0; read < length;) read += await reader.ReadAsync(body, read, length - read);
                    var answer = Encoding.UTF8.GetBytes(await Answer(JsonNode.Parse(new string(body))["SaleToPOIRequest"]));
                    await tls.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {answer.Length}\r\nConnection: close\r\n\r\n"));
                    await tls.WriteAsync(answer);
                }
                catch (IOException) { }
            }
        }

        async Task<string> Answer(JsonNode request)
        {
            var header = request["MessageHeader"].Deserialize<MessageHeader>(PosPaymentLocalApi.Json);
            object payload = null;
            if (request["PaymentRequest"] is JsonNode paymentNode)
                payload = await Pay(header.ServiceID, paymentNode.Deserialize<PaymentRequest>(PosPaymentLocalApi.Json));
            else if (request["AbortRequest"] is JsonNode abortNode)
            {
                if (_payments.TryGetValue(abortNode.Deserialize<AbortRequest>(PosPaymentLocalApi.Json).MessageReference.ServiceID, out var payment))
                    payment.Aborted.TrySetResult(true);
                return "";
            }
            else if (request["TransactionStatusRequest"] is JsonNode statusNode)
            {
                var serviceId = statusNode.Deserialize<TransactionStatusRequest>(PosPaymentLocalApi.Json).MessageReference.ServiceID;
                payload = !_payments.TryGetValue(serviceId, out var payment) ? new TransactionStatusResponse { Response = Failure(ErrorConditionType.NotFound) }
                    : payment.Response == null ? new TransactionStatusResponse { Response = Failure(ErrorConditionType.InProgress) }
                    : new TransactionStatusResponse { Response = new Response { Result = ResultType.Success }, RepeatedMessageResponse = new RepeatedMessageResponse { RepeatedResponseMessageBody = new RepeatedResponseMessageBody { MessagePayload = payment.Response } } };
            }
            header.MessageType = MessageType.Response;
            var body = new JsonObject { ["MessageHeader"] = JsonSerializer.SerializeToNode(header, PosPaymentLocalApi.Json) };
            if (payload != null) body[payload.GetType().Name] = JsonSerializer.SerializeToNode(payload, payload.GetType(), PosPaymentLocalApi.Json);
            return new JsonObject { ["SaleToPOIResponse"] = body }.ToJsonString();
        }

        static Response Failure(ErrorConditionType condition) => new() { Result = ResultType.Failure, ErrorCondition = condition, AdditionalResponse = "message=" + condition };

        async Task<PaymentResponse> Pay(string serviceId, PaymentRequest request)
        {
            var aborted = new TaskCompletionSource<bool>();
            _payments[serviceId] = (aborted, null);
            var amount = request.PaymentTransaction.AmountsReq.RequestedAmount ?? 0;
            PaymentResponse response;
            if (await Task.WhenAny(aborted.Task, Task.Delay(CardWait)) == aborted.Task)
                response = new PaymentResponse { Response = Failure(ErrorConditionType.Aborted) };
            else if (Math.Abs(amount) * 100 % 100 == 99)
                response = new PaymentResponse { Response = Failure(ErrorConditionType.Refusal) };
            else
            {
                // Approval codes here come from a counter kept per terminal object and offset by
                // 100000, so the first approval is 100001 and the second 100002; on a real
                // terminal the acquirer issues them.
                var approval = (Interlocked.Increment(ref _approvals) + 100000).ToString();
                var refund = request.PaymentData?.PaymentType == PaymentType.Refund;
                (string Name, string Value)[] lines =
                [
                    ("", refund ? "REFUND" : "PAYMENT"), ("Card", "VISA ****1111"),
                    ("Amount", $"{request.PaymentTransaction.AmountsReq.Currency} {amount.ToString("0.00", CultureInfo.InvariantCulture)}"),
                    ("Tx", request.SaleData.SaleTransactionID.TransactionID), ("Approval", approval), ("", "APPROVED")
                ];
                // each receipt line as the terminal API sends it: key, name and value, URL-encoded
                PaymentReceipt Receipt(DocumentQualifierType copy) => new()
                {
                    DocumentQualifier = copy,
                    OutputContent = new OutputContent { OutputText = lines.Prepend((Name: "", Value: copy == DocumentQualifierType.CashierReceipt ? "MERCHANT COPY" : "CARDHOLDER COPY"))
                        .Select((l, i) => new OutputText { Text = $"key=line{i}&name={Uri.EscapeDataString(l.Name)}&value={Uri.EscapeDataString(l.Value)}" }).ToArray() }
                };
                // Every approval reports the same Visa test card, 411111******1111, whatever the
                // request carries; a real terminal reports the card the customer presented.
                response = new PaymentResponse
                {
                    Response = new Response { Result = ResultType.Success },
                    PaymentResult = new PaymentResult
                    {
                        PaymentAcquirerData = new PaymentAcquirerData { ApprovalCode = approval },
                        PaymentInstrumentData = new PaymentInstrumentData { CardData = new CardData { MaskedPAN = "411111******1111", PaymentBrand = "visa" } }
                    },
                    PaymentReceipt = [Receipt(DocumentQualifierType.CashierReceipt), Receipt(DocumentQualifierType.CustomerReceipt)]
                };
            }
            _payments[serviceId] = (aborted, response);
            return response;
        }

        public void Dispose() { _listener.Stop(); _certificate.Dispose(); }
    }
}
