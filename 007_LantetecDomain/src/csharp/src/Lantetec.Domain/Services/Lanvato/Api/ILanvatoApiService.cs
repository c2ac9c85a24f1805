/*
 * Client for the card counter REST service, driven as a session: open a session, add products to
 * the order, start a payment, report its result, then close the session. The flow state lives in
 * the instance (SessionId, OrderResponse, StartPaymentResponse), so calls must follow that order,
 * while the cookie jar is static and shared by all instances. Every call goes through
 * MakePostAsync, which posts camel-cased JSON, keeps cookies in a file in the documents folder and
 * turns failures into LanvatoException. Most service calls catch that exception and return a
 * response with Error set; ReaderEventAsync, GetAllProductsAsync and AddProductAsync let it
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RenbeTix.Api.Request;
using RenbeTix.Api.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Lantetec.Domain.Interfaces;
using Alvono.Forms.Interfaces;
using OrderResponse = Lanvato.Api.Response.OrderResponse;
using ProductSaleRequest = Lanvato.Api.Request.ProductSaleRequest;

namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class LanvatoApiService
    {
        /// <summary>
        /// Static, so every instance shares one jar; it is loaded lazily from the cookie file and
        /// written back after each request.
        /// </summary>
        private static CookieContainer _cookieJar;
        /// <summary>
        /// File name only; every use combines it with the storage service's documents path.
        /// </summary>
        public static string _cookieFile = "LanvatoCookie.dat";
        private readonly IStorageService _storageService;
        /// <summary>
        /// One cancellation source per endpoint path still in flight; a new call to the same path
        /// cancels the previous one.
        /// </summary>
        private Dictionary<string, CancellationTokenSource> _runningRequests = new Dictionary<string, CancellationTokenSource>();

        public string SessionId { get; private set; }

        public OrderResponse OrderResponse { get; private set; }

        public ChessOvcSettings Settings { get; private set; }

        public LanvatoApiService(IStorageService storageService, ChessOvcSettings settings)
        {
            _storageService = storageService;
            Settings = settings;
        }

        public StartPaymentResponse StartPaymentResponse { get; private set; }


        /// <summary>
        /// Polls the reader for its next event with dialog index 0; a failure propagates as
        /// LanvatoException.
        /// </summary>
        public async Task<ReaderEventResponse> ReaderEventAsync()
        {
            ReaderEventRequest request = new ReaderEventRequest()
            {
                ReaderSerialNumber = Settings.ReaderSerialNumber,
                CashRegisterId = Settings.CashRegisterId,
                DialogIndex = 0
            };
            var result = await MakePostAsync("reader/event/", request);
            return ValueFromJson<ReaderEventResponse>(result);
        }

        public async Task<ActivateResponse> ActivateAsync(ActivateRequest activateRequest)
        {
            try
            {
                // Activation gets a two-minute timeout instead of the default 20 seconds.
                var result = await MakePostAsync("activate/", activateRequest, TimeSpan.FromMinutes(2));
                return ValueFromJson<ActivateResponse>(result);
            }
            catch (LanvatoException ex)
            {
                // A failed activation replaces the stored cookie file with an empty jar;
                // GetAuthCookie reads that file, so it then returns an empty string.
                CookieHelper.WriteCookiesToDisk(Path.Combine(_storageService.MyDocumentsPath, _cookieFile), new CookieContainer());
                return new ActivateResponse()
                {
                    Authenticated = false,
                    Error = ex.Error
                };
            }
        }

        /// <summary>
        /// Cancels every in-flight request, iterating a snapshot of the values so that entries
        /// removed by finishing calls do not affect the loop; each cancelled call ends as
        /// REQUEST_CANCELLED_BY_USER.
        /// </summary>
        public void CancelRequest()
        {
            foreach (var token in _runningRequests.Values.ToList())
            {
                token.Cancel();
            }
        }

        public async Task<StartSessionResponse> StartSessionAsync()
        {
            try
            {
                // A session is fetched only once; while SessionId is set, later calls return it
                // without a request.
                if (SessionId == null)
                {
                    var startSessionRequest = new GetSessionRequest()
                    {
                        CashRegisterId = Settings.CashRegisterId,
                        ReaderSerialNumber = Settings.ReaderSerialNumber
                    };
                    // GetSessionIdAsync returns the raw response body as the id, or null on any
                    // failure, so a failed fetch leaves SessionId null and the next call tries
                    // again.
                    SessionId = await GetSessionIdAsync(startSessionRequest);
                }
            }
            catch (LanvatoException ex)
            {
                return new StartSessionResponse()
                {
                    Error = ex.Error
                };
            }
            return new StartSessionResponse()
            {
                SessionId = SessionId
            };
        }

        public async Task<OrderResponse> GetOrderAsync()
        {
            try
            {
                // The order is cached: it is fetched only when none is held and a session exists,
                // and with no session this returns null.
                if (OrderResponse == null && SessionId != null)
                {
                    SessionRequest request = new SessionRequest()
                    {
                        CashRegisterId = Settings.CashRegisterId,
                        ReaderSerialNumber = Settings.ReaderSerialNumber,
                        SessionId = SessionId
                    };
                    var result = await MakePostAsync("order/get/", request);
                    OrderResponse = ValueFromJson<OrderResponse>(result);
                }
                return OrderResponse;
            }
            catch (LanvatoException ex)
            {
                // On failure the cookie file is emptied and OrderResponse stays null, so the next
                // call fetches again.
                CookieHelper.WriteCookiesToDisk(Path.Combine(_storageService.MyDocumentsPath, _cookieFile), new CookieContainer());
                return new OrderResponse()
                {
                    Error = ex.Error
                };
            }
        }

        public async Task<CloseSessionResponse> CloseSessionAsync()
        {
            // Without a session nothing is sent, but the local state is still reset below.
            if (!string.IsNullOrEmpty(SessionId))
            {
                try
                {
                    CloseSessionRequest request = new CloseSessionRequest()
                    {
                        CashRegisterId = Settings.CashRegisterId,
                        SessionId = SessionId
                    };
                    await MakePostAsync("session/close/", request);
                }
                catch (LanvatoException ex)
                {
                    // On a failed close the session, order and payment state are kept, so the
                    // close can be retried.
                    return new CloseSessionResponse()
                    {
                        SuccessfullyClosed = false,
                        Error = ex.Error
                    };
                }
            }

            // Reset after a successful close, so the next StartSessionAsync opens a new session
            // and GetOrderAsync fetches afresh.
            SessionId = null;
            OrderResponse = null;
            StartPaymentResponse = null;
            return new CloseSessionResponse()
            {
                SuccessfullyClosed = true
            };
        }

        public async Task<StartPaymentResponse> StartPaymentAsync()
        {
            // Without an order nothing is sent and the last StartPaymentResponse, possibly null,
            // is returned; an error response is returned but not stored.
            if (OrderResponse != null)
            {
                try
                {
                    SessionRequest request = new SessionRequest()
                    {
                        CashRegisterId = Settings.CashRegisterId,
                        ReaderSerialNumber = Settings.ReaderSerialNumber,
                        SessionId = SessionId
                    };
                    var result = await MakePostAsync("payment/start/", request);
                    StartPaymentResponse = ValueFromJson<StartPaymentResponse>(result);
                }
                catch (LanvatoException ex)
                {
                    return new StartPaymentResponse()
                    {
                        Error = ex.Error
                    };
                }
            }
            return StartPaymentResponse;
        }

        public async Task<OrderResponse> SetPaymentResultAsync(PaymentResult paymentResult)
        {
            // Sent even when no session is open; the service's reply replaces the cached order.
            PaymentResultRequest request = new PaymentResultRequest()
            {
                CashRegisterId = Settings.CashRegisterId,
                ReaderSerialNumber = Settings.ReaderSerialNumber,
                SessionId = SessionId,
                PaymentSucceeded = paymentResult.PaymentSucceeded,
                PaymentType = paymentResult.PaymentType,
                TotalAmount = paymentResult.TotalAmount,
                PaymentReference = paymentResult.PaymentReference
            };
            try
            {
                // Reporting a payment result gets a ten-minute timeout.
                var result = await MakePostAsync("payment/result/", request, timeout: TimeSpan.FromMinutes(10));
                OrderResponse = ValueFromJson<OrderResponse>(result);
            }
            catch (LanvatoException ex)
            {
                return new OrderResponse()
                {
                    Error = ex.Error
                };
            }
            return OrderResponse;
        }

        public async Task<ProductDescription[]> GetAllProductsAsync()
        {
            // No request object, so the body is an empty string.
            var result = await MakePostAsync("product/all/", null);
            return ValueFromJson<ProductDescription[]>(result);
        }

        public async Task AddProductAsync(ProductSaleRequest productSaleRequest)
        {
            // Cleared first so a failed call leaves no stale order; the LanvatoException then
            // reaches the caller, and GetOrderAsync can fetch the order again.
            OrderResponse = null;
            var result = await MakePostAsync("product/sale/", productSaleRequest);
            OrderResponse = ValueFromJson<OrderResponse>(result);
        }

        public string GetOrderUrl()
        {
            // Builds the web page link from WebUrl, then "#order" and parameters for device, auth
            // cookie value, merchant code, reader serial and a fixed device mode; the values are
            // concatenated as they are.
            return Settings.WebUrl + "#order" + "?deviceId=" + Settings.CashRegisterId + "&auth=" + GetAuthCookie(Settings.WebUrl) + "&merchantCode=" + Settings.MerchantCode + "&readerSerialNumber=" + Settings.ReaderSerialNumber + "&deviceMode=SUB_CASHREGISTER";
        }

        public bool HasCoockieSet()
        {
            // Loads the shared jar on first use; a missing or unreadable file gives an empty jar
            // and so false.
            if (_cookieJar == null)
            {
                _cookieJar = CookieHelper.ReadCookiesFromDisk(Path.Combine(_storageService.MyDocumentsPath, _cookieFile));
            }
            return _cookieJar.Count > 0;
        }

        public string GetAuthCookie(string domain)
        {
            // Always re-reads the file and replaces the shared jar, so later requests use what is
            // on disk.
            _cookieJar = CookieHelper.ReadCookiesFromDisk(Path.Combine(_storageService.MyDocumentsPath, _cookieFile));
            var collection = _cookieJar.GetCookies(new Uri(domain));
            for (int i = 0; i < collection.Count; i++)
            {
                var cookie = collection[i];
                // Only the LPOST_AUTH cookie for that domain counts, matched case-sensitively;
                // with none the result is an empty string.
                if (cookie.Name.Equals("LPOST_AUTH"))
                {
                    return cookie.Value;
                }
            }
            return string.Empty;
        }

        private async Task<string> MakePostAsync(string url, object request, TimeSpan? timeout = null)
        {
            CancellationTokenSource requestToken;
            // A call still running for the same path is cancelled before this one is registered;
            // it then fails with REQUEST_CANCELLED_BY_USER.
            if (_runningRequests.TryGetValue(url, out requestToken))
            {
                requestToken.Cancel();
            }
            var cancellationTokenSource = new CancellationTokenSource();
            _runningRequests[url] = cancellationTokenSource;
            if (Settings == null)
            {
                throw new ArgumentNullException("Settings");
            }
            string text = null;
            if (_cookieJar == null)
            {
                _cookieJar = CookieHelper.ReadCookiesFromDisk(Path.Combine(_storageService.MyDocumentsPath, _cookieFile));
            }
            HttpClientHandler clientHandler = new HttpClientHandler()
            {
                CookieContainer = _cookieJar
            };
            // Each call builds a fresh client over the shared jar, so cookies the server sets land
            // in _cookieJar; the timeout defaults to 20 seconds.
            using (HttpClient httpClient = new HttpClient(clientHandler)
            {
                Timeout = timeout ?? TimeSpan.FromSeconds(20)
            })
            {
                try
                {
                    // A null request is sent as an empty body, and NormalizeResource turns the
                    // path into a full URL under RestUrl.
                    using (var httpResponseMessage = await httpClient.PostAsync(NormalizeResource(url), GetContent(request != null ? ValueToJson(request) : string.Empty), cancellationTokenSource.Token))
                    {
                        // Only 200 counts as plain success. 400 and 405 become
                        // DEVICE_NOT_AUTHENTICATED, 403 becomes AUTHENTICATED_USER_IS_FORBIDDEN,
                        // and 500 carries an Error read from the body. Other codes go to
                        // EnsureSuccessStatusCode: other 2xx codes such as 204 pass and their body
                        // is read, while 404 throws and ends as UNKNOWN_ERROR with the HTTP
                        // message.
                        if (httpResponseMessage.StatusCode != HttpStatusCode.OK)
                        {
                            switch (httpResponseMessage.StatusCode)
                            {
                                case HttpStatusCode.BadRequest:
                                case HttpStatusCode.MethodNotAllowed:
                                    throw new LanvatoException(Error.FromCode(ErrorCode.DEVICE_NOT_AUTHENTICATED));
                                case HttpStatusCode.Forbidden:
                                    throw new LanvatoException(Error.FromCode(ErrorCode.AUTHENTICATED_USER_IS_FORBIDDEN));
                                case HttpStatusCode.InternalServerError:
                                    var text2 = await httpResponseMessage.Content.ReadAsStringAsync();
                                    throw new LanvatoException(ValueFromJson<Error>(text2));
                                default:
                                    httpResponseMessage.EnsureSuccessStatusCode();
                                    break;
                            }
                        }
                        text = await httpResponseMessage.Content.ReadAsStringAsync();
                    }
                }
                catch (LanvatoException)
                {
                    // Rethrown unchanged so the mapped error code is not wrapped as UNKNOWN_ERROR
                    // below.
                    throw;
                }
                catch (TaskCanceledException)
                {
                    // HttpClient reports both an explicit cancel and its own timeout as
                    // TaskCanceledException, so a timed-out call also shows as
                    // REQUEST_CANCELLED_BY_USER.
                    throw new LanvatoException(Error.FromCode(ErrorCode.REQUEST_CANCELLED_BY_USER));
                }
                catch (Exception ex)
                {
                    throw new LanvatoException(new Error()
                    {
                        Message = ex.Message,
                        ErrorNumber = ErrorCode.UNKNOWN_ERROR
                    });
                }
                finally
                {
                    CancellationTokenSource current;
                    // Removes the entry only if it is still this call's source, since a newer call
                    // to the same path may have replaced it.
                    if (_runningRequests.TryGetValue(url, out current) && current == cancellationTokenSource)
                    {
                        _runningRequests.Remove(url);
                    }
                    // Cookies are saved after every request, successful or not.
                    CookieHelper.WriteCookiesToDisk(Path.Combine(_storageService.MyDocumentsPath, _cookieFile), _cookieJar);
                }
            }
            return text;
        }

        private async Task<string> GetSessionIdAsync(GetSessionRequest activateRequest)
        {
            try
            {
                // Any exception, not only LanvatoException, is swallowed here and the cookie file
                // emptied; the caller sees null.
                return await MakePostAsync("session/get/", activateRequest);
            }
            catch
            {
                CookieHelper.WriteCookiesToDisk(Path.Combine(_storageService.MyDocumentsPath, _cookieFile), new CookieContainer());
                return null;
            }
        }

        private string ValueToJson<TValue>(TValue value)
        {
            // Properties are written in camelCase, so CashRegisterId becomes cashRegisterId;
            // ValueFromJson reads with the same resolver.
            return JsonConvert.SerializeObject(value, new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }

        private TValue ValueFromJson<TValue>(string value)
        {
            return JsonConvert.DeserializeObject<TValue>(value, new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }

        private StringContent GetContent(string value)
        {
            return new StringContent(value, Encoding.UTF8, "application/json");
        }

        public string NormalizeResource(string resource)
        {
            // Joins RestUrl and the path with exactly one slash between them and adds a trailing
            // slash: RestUrl "X/rest/" and "/reader/event" give "X/rest/reader/event/".
            return Settings.RestUrl.TrimEnd('/') + "/" + resource.TrimStart('/').TrimEnd('/') + "/";
        }
    }
}
