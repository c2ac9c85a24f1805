// Stand-in for the Adyen .NET library: the members that 007's AdyenEftDevice calls, written from that caller. A request is
// sent as Nexo JSON ({"SaleToPOIRequest":{"MessageHeader":..,"PaymentRequest":..}}, the payload named by its type) to the
// terminal's local endpoint (Config.Endpoint); the answer's payload is read back by its name. Unlike the real library the
// messages are not encrypted (the stand-in terminal takes plain JSON), so DecryptNotification hands the text on as it is.
// The terminal's certificate is accepted when it is issued by the stand-in terminal (AdyenTerminal.Issuer).
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Adyen.Model.Nexo;
using Adyen.Security;

namespace Adyen
{
    public class Config
    {
        public string Endpoint { get; set; }
        public Model.Enum.Environment Environment { get; set; }
        public string MerchantAccount { get; set; }
    }

    public class Client
    {
        public Client(Config config) { Config = config; }
        public Config Config { get; }
        public event Action<string> LogCallback;
        internal void Log(string message) => LogCallback?.Invoke(message);
    }
}

namespace Adyen.Model.Enum
{
    public enum Environment { Test, Live }
}

namespace Adyen.HttpClient
{
    public class HttpClientException : Exception
    {
        public HttpClientException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace Adyen.Security
{
    public class EncryptionCredentialDetails
    {
        public int AdyenCryptoVersion { get; set; }
        public string KeyIdentifier { get; set; }
        public string Password { get; set; }
        public int KeyVersion { get; set; }
    }
}

namespace Adyen.Service
{
    public class PosPaymentLocalApi
    {
        internal static readonly JsonSerializerOptions Json = new() { Converters = { new JsonStringEnumConverter() }, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
        readonly Client _client;
        readonly System.Net.Http.HttpClient _http = new(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (_, certificate, _, _) => certificate?.Issuer == Adyen.StandIn.AdyenTerminal.Issuer
        }) { Timeout = TimeSpan.FromMinutes(3) };

        public PosPaymentLocalApi(Client client) { _client = client; }

        public SaleToPOIResponse TerminalApiLocal(Model.Nexo.Message.SaleToPOIRequest request, EncryptionCredentialDetails encryptionCredentialDetails)
        {
            var body = new JsonObject { ["MessageHeader"] = JsonSerializer.SerializeToNode(request.MessageHeader, Json) };
            if (request.MessagePayload != null) body[request.MessagePayload.GetType().Name] = JsonSerializer.SerializeToNode(request.MessagePayload, request.MessagePayload.GetType(), Json);
            var text = new JsonObject { ["SaleToPOIRequest"] = body }.ToJsonString();
            _client.Log("Request: " + text);
            string answer;
            try
            {
                using var response = _http.PostAsync(_client.Config.Endpoint, new StringContent(text, Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
                answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                throw new HttpClient.HttpClientException(e.Message, e);
            }
            _client.Log("Response: " + answer);
            return string.IsNullOrEmpty(answer) ? null : SaleToPOIResponse.Read(JsonNode.Parse(answer)["SaleToPOIResponse"]);
        }

        public string DecryptNotification(string notification, EncryptionCredentialDetails encryptionCredentialDetails) => notification;
    }
}
