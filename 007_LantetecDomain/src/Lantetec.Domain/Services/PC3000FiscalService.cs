/*
 * Wraps a JSON-over-HTTP fiscal service. Each public method serializes a request model with
 * Newtonsoft.Json, posts it to a fixed path under the base URL, and deserializes the reply into a
 * response model. Every method except GetMerchant uses one HttpClient built in the constructor,
 * and each request relies on that client's base address and JSON Accept header. Exceptions thrown
 * while sending, reading or deserializing are caught, written to Trace and the log service, and
 * turned into a response where only errorMessage is set. The methods keep no state between calls
 * and need no particular call order.
 */
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System;
using Lantetec.Domain.Models.PC3000Ekasa;
using System.Diagnostics;

namespace Lantetec.Domain.Services
{
    public class PC3000FiscalService
    {
        private string _url;
        /// <summary>
        /// May be null. Every use goes through ?., so with no log service the logging is skipped,
        /// and the interpolated message arguments are never evaluated either.
        /// </summary>
        private readonly ILogService _logService;

        /// <summary>
        /// Shared by all requests except GetMerchant, which builds its own client from _url.
        /// </summary>
        private readonly System.Net.Http.HttpClient _httpClient;
        /// <summary>
        /// new Uri throws for a null or relative url, and nothing here catches it, so a bad url
        /// fails at construction rather than on the first request.
        /// </summary>
        public PC3000FiscalService(string url, string deviceId, ILogService logService)
        {
            _url = url;
            _logService = logService;
            _httpClient = new System.Net.Http.HttpClient { BaseAddress = new Uri(_url) };
            // Added once here because DefaultRequestHeaders.Accept.Add appends. Adding it per
            // request on the shared client would pile up repeated Accept values.
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Posts an empty JSON object to /api/merchant/get through a client of its own, configured
        /// like the shared one, and returns the parsed MerchantResponse.
        /// </summary>
        public async Task<MerchantResponse> GetMerchant()
        {
            var httpClient = new System.Net.Http.HttpClient { BaseAddress = new Uri(_url) };

            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // The path starts with a slash, so it replaces any path part of the base address
            // instead of being appended to it. The same holds for every endpoint below.
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "/api/merchant/get")
            {
                Content = new System.Net.Http.StringContent("{}", System.Text.Encoding.UTF8, "application/json")
            };

            MerchantResponse result;
            try
            {
                // The HTTP status code is not inspected. A reply with an error status still has
                // its body deserialized, and only transport failures, timeouts or unparseable JSON
                // reach the catch.
                var response = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                var resultStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // An empty body or a literal null deserializes to null. If a log service is
                // present, the next line then throws NullReferenceException on result.merchant and
                // the catch returns an error response. Without a log service, null is returned.
                result = JsonConvert.DeserializeObject<MerchantResponse>(resultStr);
                _logService?.Information<PC3000FiscalService>($"Landi ekasa - GetMerachant: {result.merchant?.corporateFullName}", "GetMerchant");
                return result;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                // Only errorMessage is set, from the exception message, so the caller gets a value
                // to check rather than an exception.
                result = new MerchantResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "GetMerchant", "Failed to get merchant!");
                return result;
            }
        }
        /// <summary>
        /// Sends the identification and authentication XML contents, together with both passwords,
        /// as one JSON body to /api/merchant/store and parses the reply as a MerchantResponse.
        /// </summary>
        public async Task<MerchantResponse> StoreMerchant(string idDataXmlContent, string authDataXmlContent, string keyStorePassword, string privateKeyPassword)
        {
            // Serialization and building the request message happen before the try, in this method
            // and the others. An exception at this stage propagates to the caller instead of
            // becoming an errorMessage.
            var jsonContent = JsonConvert.SerializeObject(new StoreMerchantRequest 
            { 
                identificationData = idDataXmlContent,
                authenticationData = authDataXmlContent, 
                keyStorePassword = keyStorePassword,
                privateKeyPassword = privateKeyPassword
            });

            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "/api/merchant/store")
            {
                Content = new System.Net.Http.StringContent(jsonContent, System.Text.Encoding.UTF8, "application/json")
            };


            MerchantResponse result;
            try
            {
                var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                var resultStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<MerchantResponse>(resultStr);
                // Same null case as in GetMerchant: a null result throws here only when a log
                // service is present, and that exception is caught below.
                _logService?.Information<PC3000FiscalService>($"Landi ekasa - StoreMerchant: {result.merchant?.corporateFullName}", "StoreMerchant");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = new MerchantResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "StoreMerchant", "Failed to store merchant!");
            }

            return result;
        }

        /// <summary>
        /// Posts the request model unchanged to /api/location/update. Nothing dereferences the
        /// parsed result, so an empty or null body yields a null return rather than an error
        /// response.
        /// </summary>
        public async Task<LocationResponse> UpdateLocation(UpdateLocationRequest locationRequest)
        {
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "/api/location/update")
            {
                Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(locationRequest), System.Text.Encoding.UTF8, "application/json")
            };

            LocationResponse result;
            try
            {
                var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                var resultStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<LocationResponse>(resultStr);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = new LocationResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "UpdateLocation", "Failed to update location!");
            }

            return result;
        }

        /// <summary>
        /// Logs the document type and amount before sending. With a log service present, a null
        /// request throws here, outside the try. Without one, the null is simply serialized as the
        /// JSON text null.
        /// </summary>
        public async Task<DocumentResponse> StoreDocument(StoreDocumentRequest storeDocumentRequest)
        {
            _logService?.Information<PC3000FiscalService>($"Store receipt with type {storeDocumentRequest.type}, amount: {storeDocumentRequest.amount}", "StoreDocument");
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "/api/document/store")
            {
                Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(storeDocumentRequest), System.Text.Encoding.UTF8, "application/json")
            };
            // Declared outside the try so the catch can log the raw reply body. It stays empty
            // when the failure happens before the body is read, as with a refused connection.
            string stringContent = string.Empty;

            DocumentResponse result;
            try
            {
                var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                stringContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<DocumentResponse>(stringContent);
                // Uses ?. on both steps, so a null result or a missing document logs an empty uuid
                // instead of throwing.
                _logService?.Information<DocumentResponse>($"Store receipt with type {storeDocumentRequest.type} processed, uuid: {result?.document?.uuid}", "StoreDocument");
            }
            catch (Exception ex)
            {
                // The raw body is logged first, so a reply that failed to deserialize can still be
                // inspected in the log.
                _logService?.Information<PC3000FiscalService>(stringContent, "StoreDocument");
                Trace.WriteLine(ex.Message);
                result = new DocumentResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "StoreDocument", "Failed to store document!");
            }

            return result;
        }

        /// <summary>
        /// Posts the caller's request to /api/document/get. PrintLast calls the same endpoint with
        /// a request it builds itself.
        /// </summary>
        public async Task<DocumentResponse> GetDocument(GetDocumentRequest documentRequest)
        {
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "/api/document/get")
            {
                Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(documentRequest), System.Text.Encoding.UTF8, "application/json")
            };

            DocumentResponse result;
            try
            {
                var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                var stringContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<DocumentResponse>(stringContent);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = new DocumentResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "GetDocument", "Failed to get document!");
            }

            return result;
        }

        /// <summary>
        /// Posts to /api/document/get/offline. The reply is read into the same DocumentResponse
        /// type used for single-document calls.
        /// </summary>
        public async Task<DocumentResponse> GetOfflineDocuments(GetOfflineDocumentsRequest documentRequest)
        {
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "/api/document/get/offline")
            {
                Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(documentRequest), System.Text.Encoding.UTF8, "application/json")
            };

            DocumentResponse result;
            try
            {
                var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                var stringContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<DocumentResponse>(stringContent);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = new DocumentResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "GetOfflineDocuments", "Failed to get offline documents!");
            }

            return result;
        }

        /// <summary>
        /// Posts to /api/document/send/offline. As in the other methods, only exceptions become
        /// errorMessage, so a reply in which the service itself reports a failure is returned as a
        /// normally parsed response.
        /// </summary>
        public async Task<DocumentResponse> SendOfflineDocuments(SendOfflineDocumentsRequest documentRequest)
        {
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "/api/document/send/offline")
            {
                Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(documentRequest), System.Text.Encoding.UTF8, "application/json")
            };

            DocumentResponse result;
            try
            {
                var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                var stringContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<DocumentResponse>(stringContent);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = new DocumentResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "SendOfflineDocuments", "Failed to send offline documents!");
            }

            return result;
        }

        /// <summary>
        /// Posts the caller's request to /api/document/update and returns the parsed
        /// DocumentResponse, or an errorMessage-only response on an exception.
        /// </summary>
        public async Task<DocumentResponse> UpdateDocument(UpdateDocumentsRequest documentsRequest)
        {
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "/api/document/update")
            {
                Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(documentsRequest), System.Text.Encoding.UTF8, "application/json")
            };

            DocumentResponse result;
            try
            {
                var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                var stringContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<DocumentResponse>(stringContent);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = new DocumentResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "UpdateDocument", "Failed to update document!");
            }

            return result;
        }

        /// <summary>
        /// Posts to /api/cash. It logs the amount before sending and the returned cash uuid
        /// afterwards, using ?. so a null reply logs an empty uuid. A null cashRequest throws
        /// before the try only when a log service is present.
        /// </summary>
        public async Task<CashResponse> Cash(CashRequest cashRequest)
        {
            _logService?.Information<PC3000FiscalService>($"Store cash receipt with amount: {cashRequest.amount}", "Cash");
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, $"/api/cash")
            {
                Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(cashRequest), System.Text.Encoding.UTF8, "application/json")
            };

            CashResponse result;
            try
            {
                var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                var resultStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<CashResponse>(resultStr);
                _logService?.Information<PC3000FiscalService>($"Store receipt with amount {cashRequest.amount} processed, uuid: {result?.cash?.uuid}", "Cash");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = new CashResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "Cash", "Failed to process cash receipt!");
            }

            return result;
        }

        /// <summary>
        /// Wraps the text in a PrintStringRequest as printData, posts it to /api/print and parses
        /// the reply as a RawResponse.
        /// </summary>
        public async Task<RawResponse> Print(string textToPrint)
        {
            _logService?.Information<PC3000FiscalService>("Print request started", "Print");
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, $"/api/print")
            {
                Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(new PrintStringRequest { printData = textToPrint }), System.Text.Encoding.UTF8, "application/json")
            };

            RawResponse result;
            try
            {
                var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                var resultStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                result = JsonConvert.DeserializeObject<RawResponse>(resultStr);
                // Written whenever the reply parses, whatever it says, and the message includes
                // the whole printed text.
                _logService?.Information<PC3000FiscalService>($"Text {textToPrint} successfully printed!", "Print");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = new RawResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "Print", "Failed to print!");
            }

            return result;
        }

        /// <summary>
        /// Posts to /api/document/get with a request in which only printer is set, so no other
        /// request field is filled in by this method.
        /// </summary>
        public async Task<DocumentResponse> PrintLast()
        {
            _logService?.Information<PC3000FiscalService>("Re-print last ticket started", "PrintLast");
            // The printer settings are fixed here: a TCP socket, 48 characters per row and coding
            // number 30. No parameter or field overrides them, so using a different printer means
            // changing this block.
            var documentRequest = new GetDocumentRequest
            {
                printer = new Printer
                {
                    socket = "tcp://192.168.88.87:9100",
                    numberOfCharInRow = 48,
                    codingNumber = 30
                }
            };
            var httpRequestMessage = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, $"/api/document/get")
            {
                Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(documentRequest), System.Text.Encoding.UTF8, "application/json")
            };

            DocumentResponse result;
            try
            {
                var response = await _httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
                var resultStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                result = JsonConvert.DeserializeObject<DocumentResponse>(resultStr);
                // Logged as success whenever deserialization does not throw, including when an
                // empty body yields a null result.
                _logService?.Information<PC3000FiscalService>($"Last ticket successfully re-printed!", "PrintLast");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                result = new DocumentResponse
                {
                    errorMessage = ex.Message
                };
                _logService?.Exception(ex, false, "PrintLast", "Failed to re-print last ticket!");
            }

            return result;
        }
    }
}
