/*
 * Calls the Piggy HTTP API for POS transactions, credit and reward receptions, contact lookups and
 * reward lists. Every public method follows one pattern: build the shared client on first use,
 * send a request to a URL joined from the configured base, turn a non-success reply into a
 * PiggyError via ValidateResponse, and otherwise deserialize the body with Newtonsoft.Json.
 * Failures come back inside ApiResult rather than as exceptions: any exception is logged and
 * replaced by a generic error with code -1. The base URL and bearer token come from the injected
 * global state.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.Piggy
{
    public class PiggyApiService
    {
        /// <summary>
        /// Built lazily by CreateHttpClient and then reused by every request for the life of this
        /// service instance.
        /// </summary>
        private HttpClient _client;
        private readonly IGlobalState _globalState;
        private readonly ILogService _logService;

        public PiggyApiService(IGlobalState globalState, ILogService logService)
        {
            _globalState = globalState;
            _logService = logService;
        }

        /// <summary>
        /// Posts the transaction as JSON to register/pos-transactions. The result holds one of
        /// three things: the parsed reply, the PiggyError from a non-success status, or the generic
        /// failure after an exception.
        /// </summary>
        public async Task<ApiResult<PosTransactionResponse>> MakePosTransactionAsync(PosTransaction posTransaction)
        {
            try
            {
                // Must run before _client is touched; on the first call it builds the client and
                // reads the token.
                CreateHttpClient();
                var response = await _client.PostAsync(NormalizeResource("register/pos-transactions"), GetContent(ValueToJson(posTransaction)));
                // A non-null error means a non-success status; it is returned as is, and the body
                // is not parsed as the response type.
                var error = await ValidateResponse(response);
                if (error != null)
                {
                    return new ApiResult<PosTransactionResponse>(error);
                }

                // The body is read only on the success path.
                var responseText = await response.Content.ReadAsStringAsync();
                return new ApiResult<PosTransactionResponse>(JsonToValue<PosTransactionResponse>(responseText));
            }
            catch (Exception e)
            {
                // Network errors, malformed JSON, a missing base URL and exceptions inside
                // ValidateResponse all land here; after logging, control falls through to the
                // generic failure below.
                _logService.Exception<PiggyApiService>("Piggy request failed", e);
            }
            // Reached only after an exception, since every path inside the try returns.
            return ApiFailedResponse<PosTransactionResponse>();
        }

        /// <summary>
        /// Same flow as MakePosTransactionAsync, posting to register/credit-receptions.
        /// </summary>
        public async Task<ApiResult<CreditReceiptionResponse>> MakeCreditReceiptonAsync(CreditReceiption creditReceiption)
        {
            try
            {
                CreateHttpClient();
                var response = await _client.PostAsync(NormalizeResource("register/credit-receptions"), GetContent(ValueToJson(creditReceiption)));
                var error = await ValidateResponse(response);
                if (error != null)
                {
                    return new ApiResult<CreditReceiptionResponse>(error);
                }

                var responseText = await response.Content.ReadAsStringAsync();
                return new ApiResult<CreditReceiptionResponse>(JsonToValue<CreditReceiptionResponse>(responseText));
            }
            catch (Exception e)
            {
                _logService.Exception<PiggyApiService>("Piggy request failed", e);
            }
            return ApiFailedResponse<CreditReceiptionResponse>();
        }

        /// <summary>
        /// Same flow again, posting the reward reception to register/reward-receptions and parsing
        /// a RewardReceiptionResponse.
        /// </summary>
        public async Task<ApiResult<RewardReceiptionResponse>> RewardCreditReceiptonAsync(RewardCreditReceipton rewardCreditReceipton)
        {
            try
            {
                CreateHttpClient();
                var response = await _client.PostAsync(NormalizeResource("register/reward-receptions"), GetContent(ValueToJson(rewardCreditReceipton)));
                var error = await ValidateResponse(response);
                if (error != null)
                {
                    return new ApiResult<RewardReceiptionResponse>(error);
                }

                var responseText = await response.Content.ReadAsStringAsync();
                return new ApiResult<RewardReceiptionResponse>(JsonToValue<RewardReceiptionResponse>(responseText));
            }
            catch (Exception e)
            {
                _logService.Exception<PiggyApiService>("Piggy request failed", e);
            }
            return ApiFailedResponse<RewardReceiptionResponse>();
        }

        /// <summary>
        /// Looks up a contact identifier by value. Null is sent as an empty parameter, and the
        /// value is percent-escaped so spaces or an ampersand stay inside the query string. The
        /// reply is a ContactIdentifierResponse envelope, and only its Data is returned.
        /// </summary>
        public async Task<ApiResult<ContactIdentifier>> GetContactIdentifierAsync(string value)
        {
            try
            {
                CreateHttpClient();
                var response = await _client.GetAsync(NormalizeResource($"register/contact-identifiers/find?contact_identifier_value={Uri.EscapeDataString(value ?? string.Empty)}"));
                var error = await ValidateResponse(response);
                if (error != null)
                {
                    return new ApiResult<ContactIdentifier>(error);
                }

                var responseText = await response.Content.ReadAsStringAsync();
                return new ApiResult<ContactIdentifier>(JsonToValue<ContactIdentifierResponse>(responseText).Data);
            }
            catch (Exception e)
            {
                _logService.Exception<PiggyApiService>("Piggy request failed", e);
            }
            return ApiFailedResponse<ContactIdentifier>();
        }

        /// <summary>
        /// Fetches one contact with the uuid placed directly in the path; the whole body is parsed
        /// as Contact, not unwrapped from a Data envelope.
        /// </summary>
        public async Task<ApiResult<Contact>> GetContactAsync(string uuid)
        {
            try
            {
                CreateHttpClient();
                var response = await _client.GetAsync(NormalizeResource($"register/contacts/{uuid}"));
                var error = await ValidateResponse(response);
                if (error != null)
                {
                    return new ApiResult<Contact>(error);
                }

                var responseText = await response.Content.ReadAsStringAsync();
                return new ApiResult<Contact>(JsonToValue<Contact>(responseText));
            }
            catch (Exception e)
            {
                _logService.Exception<PiggyApiService>("Piggy request failed", e);
            }
            return ApiFailedResponse<Contact>();
        }

        /// <summary>
        /// Finds a single contact by email via register/contacts/find-one-by, escaping the email
        /// and sending null as empty.
        /// </summary>
        public async Task<ApiResult<Contact>> GetContactByEmailAsync(string email)
        {
            try
            {
                CreateHttpClient();
                var response = await _client.GetAsync(NormalizeResource($"register/contacts/find-one-by?email={Uri.EscapeDataString(email ?? string.Empty)}"));
                var error = await ValidateResponse(response);
                if (error != null)
                {
                    return new ApiResult<Contact>(error);
                }

                var responseText = await response.Content.ReadAsStringAsync();
                return new ApiResult<Contact>(JsonToValue<Contact>(responseText));
            }
            catch (Exception e)
            {
                _logService.Exception<PiggyApiService>("Piggy request failed", e);
            }
            return ApiFailedResponse<Contact>();
        }

        /// <summary>
        /// Lists contacts from register/contacts with no paging or filter parameters, parsing the
        /// body as Contacts.
        /// </summary>
        public async Task<ApiResult<Contacts>> GetContactsAsync()
        {
            try
            {
                CreateHttpClient();
                var response = await _client.GetAsync(NormalizeResource("register/contacts"));
                var error = await ValidateResponse(response);
                if (error != null)
                {
                    return new ApiResult<Contacts>(error);
                }

                var responseText = await response.Content.ReadAsStringAsync();
                return new ApiResult<Contacts>(JsonToValue<Contacts>(responseText));
            }
            catch (Exception e)
            {
                _logService.Exception<PiggyApiService>("Piggy request failed", e);
            }
            return ApiFailedResponse<Contacts>();
        }

        /// <summary>
        /// Gets rewards filtered by the contact_uuid query parameter; a null uuid interpolates as
        /// an empty value.
        /// </summary>
        public async Task<ApiResult<Rewards>> GetRewardsAsync(string contactUuid)
        {
            try
            {
                CreateHttpClient();
                var response = await _client.GetAsync(NormalizeResource($"register/rewards?contact_uuid={contactUuid}"));
                var error = await ValidateResponse(response);
                if (error != null)
                {
                    return new ApiResult<Rewards>(error);
                }

                var responseText = await response.Content.ReadAsStringAsync();
                return new ApiResult<Rewards>(JsonToValue<Rewards>(responseText));
            }
            catch (Exception e)
            {
                _logService.Exception<PiggyApiService>("Piggy request failed", e);
            }
            return ApiFailedResponse<Rewards>();
        }

        // Helpers
        private TValue JsonToValue<TValue>(string json)
        {
            // Uses Newtonsoft default settings, so property names bind case-insensitively and
            // malformed JSON throws, which the calling method catches.
            return JsonConvert.DeserializeObject<TValue>(json);
        }

        private static StringContent GetContent(string value)
        {
            // Sends the JSON as UTF-8 with content type application/json.
            return new StringContent(value, Encoding.UTF8, "application/json");
        }

        private static string ValueToJson<TValue>(TValue value)
        {
            // Default settings, so JsonProperty names such as transaction_id appear in the body
            // and null properties are written as null.
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Returns null for any success status; otherwise it reads the body and builds a PiggyError
        /// that the caller hands back unchanged.
        /// </summary>
        private async Task<PiggyError> ValidateResponse(HttpResponseMessage response)
        {
            PiggyError errorMessage = null;
            if (!response.IsSuccessStatusCode)
            {
                var responseText = await response.Content.ReadAsStringAsync();
                // A non-empty error body is parsed as PiggyError JSON, and its status code, code
                // and message are logged as the server sent them.
                if (!string.IsNullOrEmpty(responseText))
                {
                    errorMessage = JsonToValue<PiggyError>(responseText);
                    _logService.Warning<PiggyApiService>($"Request does not indicate success, status code: {errorMessage.StatusCode}, code: {errorMessage.Code}, message: {errorMessage.Message}");
                }
                else
                {
                    // An empty body gives a built error with code -1 and the numeric HTTP status
                    // in its message, so a bare 503 ends in "status code: 503".
                    errorMessage = new PiggyError
                    {
                        Code = -1,
                        Message = $"Request does not indicate success, status code: {(int)response.StatusCode}"
                    };
                    _logService.Warning<PiggyApiService>(errorMessage.Message);
                }
            }
            return errorMessage;
        }

        private static ApiResult<T> ApiFailedResponse<T>()
        {
            // Generic failure used after an exception; its message carries no detail, which lives
            // only in the log.
            return new ApiResult<T>(new PiggyError
            {
                Code = -1,
                Message = "Request failed. Check logs for more details."
            });
        }

        private void CreateHttpClient()
        {
            // Returns early once a client exists, so the token is read just once per instance and
            // a later change to PiggyToken does not reach this client.
            if (_client != null)
            {
                return;
            }

            var token = _globalState.PiggyToken;
            _client = new HttpClient();            
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public string NormalizeResource(string resource)
        {
            // Trims every trailing slash from the base and every leading slash from the resource,
            // then joins them with one slash: base "b//" and resource "/register/contacts" give
            // "b/register/contacts". A null PiggyUrl throws, which callers catch and log; a null
            // resource leaves the base followed by a single slash.
            return $"{_globalState.PiggyUrl.TrimEnd('/')}/{resource?.TrimStart('/')}";
        }
    }
}
