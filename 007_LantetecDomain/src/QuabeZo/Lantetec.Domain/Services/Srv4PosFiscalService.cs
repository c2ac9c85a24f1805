/*
 * Sends three kinds of records as one JSON POST to the configured service's transactions endpoint.
 * Init must succeed first, and each Register call then wraps the caller's ready-made JSON in a
 * header built from its ids and the record type. Failures do not throw: an HTTP error or any
 * exception is logged and turned into a response with Success false and an error message.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;

namespace Lantetec.Domain.Services
{
    /// <summary>
    /// Registers a sale, a copy of a sale and a return with the Swedish control unit through its Srv4Pos service,
    /// at the url and with the api key of the device's fiscal settings; the answer carries the journal id and the control code.
    /// </summary>
    public class Srv4PosFiscalService
    {
        public const int SalesRecord = 1;
        public const int SalesCopyRecord = 2;
        public const int ReturnRecord = 3;

        private readonly ILogService _logService;
        /// <summary>
        /// One client serves every call of this instance; an answer slower than 15 seconds surfaces
        /// as an exception that Register catches.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        private string _url;
        private string _apiKey;

        public Srv4PosFiscalService(ILogService logService)
        {
            _logService = logService;
        }

        public string CashRegisterId { get; private set; }

        public string FiscalAddress { get; private set; }

        public bool Init(string url, string apiKey, string cashRegisterId, string fiscalAddress)
        {
            // Rejects a url that is not absolute, such as a host name without scheme, or an empty
            // register id, and keeps the earlier settings. apiKey and fiscalAddress are not
            // checked.
            if (!Uri.TryCreate(url, UriKind.Absolute, out _) || string.IsNullOrEmpty(cashRegisterId))
            {
                _logService.Error<Srv4PosFiscalService>($"Srv4Pos settings incomplete: url '{url}', cash register '{cashRegisterId}'");
                return false;
            }

            _url = url;
            _apiKey = apiKey;
            CashRegisterId = cashRegisterId;
            FiscalAddress = fiscalAddress;
            return true;
        }

        public Task<Srv4PosResponse> RegisterSalesRecord(int companyId, int deviceNumber, int locationNumber, string jsonData)
        {
            return Register(SalesRecord, companyId, deviceNumber, locationNumber, jsonData);
        }

        public Task<Srv4PosResponse> RegisterSalesCopyRecord(int companyId, int deviceNumber, int locationNumber, string jsonData)
        {
            return Register(SalesCopyRecord, companyId, deviceNumber, locationNumber, jsonData);
        }

        public Task<Srv4PosResponse> RegisterReturnRecord(int companyId, int deviceNumber, int locationNumber, string jsonData)
        {
            return Register(ReturnRecord, companyId, deviceNumber, locationNumber, jsonData);
        }

        private async Task<Srv4PosResponse> Register(int type, int companyId, int deviceNumber, int locationNumber, string jsonData)
        {
            // PosId and TerminalId both come from deviceNumber, the second as text: device 7 gives
            // PosId 7 and TerminalId "7". jsonData is a string field, so the caller's JSON is sent
            // escaped inside the outer object, not merged into it.
            var request = new Srv4PosRequest
            {
                transactionHeader = new Srv4PosTransactionHeader
                {
                    TransactionHeaderType = type,
                    AdministrationId = companyId,
                    ShopId = locationNumber,
                    PosId = deviceNumber,
                    TerminalId = deviceNumber.ToString(),
                    CashRegisterId = CashRegisterId
                },
                jsonData = jsonData
            };

            try
            {
                // TrimEnd prevents a double slash: a url ending in /api/ posts to
                // /api/transactions. If Init never succeeded, _url is null, the address is only
                // "/transactions", and HttpClient's rejection is caught below.
                var message = new HttpRequestMessage(HttpMethod.Post, $"{_url?.TrimEnd('/')}/transactions")
                {
                    Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")
                };
                message.Headers.Add("ApiKey", _apiKey ?? "");

                using (var response = await _httpClient.SendAsync(message))
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // The body is read before the status check, so a failed call's error text is
                    // both logged and returned as ErrorMessage.
                    if (!response.IsSuccessStatusCode)
                    {
                        _logService.Error<Srv4PosFiscalService>($"Srv4Pos register {type} failed: {(int)response.StatusCode} {content}");
                        return new Srv4PosResponse { Success = false, ErrorMessage = content };
                    }

                    // A success status with an unparsable body throws and is caught below; an
                    // empty body deserializes to null, which is returned as is.
                    return JsonConvert.DeserializeObject<Srv4PosResponse>(content);
                }
            }
            catch (Exception e)
            {
                _logService.Exception<Srv4PosFiscalService>($"Srv4Pos register {type} failed.", e);
                return new Srv4PosResponse { Success = false, ErrorMessage = e.Message };
            }
        }
    }
}
