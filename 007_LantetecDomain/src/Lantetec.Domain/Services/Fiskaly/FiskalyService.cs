/*
 * Registers this device with a fiskaly signing unit (TSS) over HTTP and signs each paying receipt
 * as a two-step transaction. InitAsync must succeed first. It disables a matching V1 TSS, gets a
 * bearer token, then finds or creates the TSS and client tagged with this device's deviceId and
 * deviceGuid metadata, moving a new or stalled TSS to INITIALIZED through an admin login. The
 * HttpClient, token header, _tssId and _clientId it leaves behind are what SendReceiptAsync uses
 * to PUT a transaction as ACTIVE and then FINISHED. Most helpers log their own errors and signal
 * failure by a null, false or error-object result.
 */
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Lantetec.Domain.Interfaces;
using Alvono.Forms.Interfaces;

namespace Lantetec.Domain.Services.Fiskaly
{
    /// <summary>
    /// Instances hold per-device state from InitAsync, so one instance serves one device's TSS and
    /// client at a time.
    /// </summary>
    public class FiskalyService : IFiskalyService
    {
        /// <summary>
        /// Created anew by each InitAsync call with a 15 second timeout. Its default Authorization
        /// header carries the current bearer token and is replaced whenever a request
        /// re-authenticates.
        /// </summary>
        private HttpClient _httpClient;
        /// <summary>
        /// Together with _deviceId, written into the metadata of the TSS and client this service
        /// creates. Lookups match on both keys, so a record is reused only if both values are
        /// equal.
        /// </summary>
        private string _deviceGuid;
        private string _deviceId;
        /// <summary>
        /// Base address that NormalizeResource joins to every resource path.
        /// </summary>
        private string _url;
        private string _apiKey;
        private string _apiSecret;
        private readonly ISecureStorage _secureStorage;
        private ILogService _logService;
        private readonly IFiskalyV1Client _fiskalyV1Client;
        private readonly IPlatformFeatures _platformFeatures;
        /// <summary>
        /// Eight random bytes rendered as 16 hex characters, generated once per instance.
        /// ChangeAdminPinAsync sets it as the TSS admin PIN and AuthenticateAdminAsync logs in with
        /// it, so both must run on the same instance.
        /// </summary>
        private string _pin = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)); // set from the PUK before each admin login
        /// <summary>
        /// Chosen by CreateTssAsync or copied from the matched TSS in InitAsync; every TSS, admin,
        /// client and transaction path is built from it.
        /// </summary>
        private Guid _tssId;
        /// <summary>
        /// Id of this device's client under the TSS; sent in both transaction bodies.
        /// </summary>
        private string _clientId;
        /// <summary>
        /// Set to true only at the end of a fully successful InitAsync.
        /// </summary>
        private bool _isInitialized = false;

        public FiskalyService(ISecureStorage secureStorage, ILogService logService,
            IFiskalyV1Client fiskalyV1Client, IPlatformFeatures platformFeatures)
        {
            _secureStorage = secureStorage;
            _logService = logService;
            _fiskalyV1Client = fiskalyV1Client;
            _platformFeatures = platformFeatures;
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        /// <summary>
        /// Returns true once a token, an INITIALIZED TSS and a client exist for this device. Any
        /// failing step returns false and leaves IsInitialized unchanged.
        /// </summary>
        public async Task<bool> InitAsync(string deviceGuid, string deviceId, string url, string apiKey, string apiSecret)
        {
            // Stored before the V1 cleanup, because DisableDeprecatedV1TssIfExist matches on
            // _deviceId and _deviceGuid.
            _deviceGuid = deviceGuid;
            _deviceId = deviceId;
            _url = url;
            _apiKey = apiKey;
            _apiSecret = apiSecret;

            // The V1 client needs the credentials before DisableDeprecatedV1TssIfExist makes its
            // requests. That call is synchronous and catches its own errors, so it never stops
            // initialization.
            _fiskalyV1Client.Init(apiKey, apiSecret);

            DisableDeprecatedV1TssIfExist();

            _logService.Information<FiskalyService>($"Initialize FiskalyService with parameters {url} {apiKey} {deviceGuid} {deviceId}");

            // Must exist before AuthenticateAsync, which posts through it; the bearer header is
            // added only after a token arrives.
            _httpClient = new HttpClient()
            {
                Timeout = TimeSpan.FromMilliseconds(15_000)
            };

            _logService.Information<FiskalyService>("Authentication started.");
            var tokenResponse = await AuthenticateAsync();
            if (tokenResponse == null)
            {
                return false;
            }

            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenResponse.AccessToken);

            _logService.Information<FiskalyService>("Getting tss list.");
            var tssList = await GetTssListAsync();
            if (tssList == null)
            {
                return false;
            }
            // Picks the first TSS whose metadata carries both keys with this device's values.
            // Records without the keys are skipped rather than failing the lookup.
            var tss = tssList.Data.FirstOrDefault(x => x.Metadata.ContainsKey("deviceId") &&
                                                      x.Metadata.ContainsKey("deviceGuid") &&
                                                      x.Metadata["deviceId"] == _deviceId &&
                                                      x.Metadata["deviceGuid"] == _deviceGuid);

            if (tss == null)
            {
                _logService.Information<FiskalyService>("Creating tss.");
                // New TSS path: create it, store the PUK, move it to UNINITIALIZED, set the admin
                // PIN with the PUK, log in as admin, move it to INITIALIZED and create a client.
                // The order matters because each later step acts on _tssId and the INITIALIZED
                // patch runs inside the admin session.
                tss = await CreateTssAsync();
                if (tss == null)
                {
                    return false;
                }
                _logService.Information<FiskalyService>("Storing puk code.");
                // The PUK is kept so a later run can log the admin in again if an existing TSS is
                // still UNINITIALIZED.
                await _secureStorage.SetAsync("TssPUK", tss.AdminPuk);

                // Replaces the Guid CreateTssAsync generated with the id the server returned.
                _tssId = tss.Id;
                _logService.Information<FiskalyService>("Patching tss to state UNINITIALIZED.");
                var patchResult = await UninitializeTssAsync();
                // PatchTssAsync returns null for a success status and the parsed error otherwise,
                // so a non-null result means the patch failed.
                if (patchResult != null)
                {
                    return false;
                }

                _logService.Information<FiskalyService>("Changing admin pin.");
                if (!await ChangeAdminPinAsync(tss.AdminPuk))
                {
                    return false;
                }

                _logService.Information<FiskalyService>("Authenticate admin.");
                if (!await AuthenticateAdminAsync())
                {
                    return false;
                }

                _logService.Information<FiskalyService>("Patching tss to state INITIALIZED.");
                patchResult = await InitializeTssAsync();
                if (patchResult != null)
                {
                    return false;
                }

                _logService.Information<FiskalyService>("Creating tss client");
                var client = await CreateClientAsync();
                if (client == null)
                {
                    return false;
                }

                _clientId = client.Id;
            }
            else
            {
                _tssId = tss.Id;
                _logService.Information<FiskalyService>($"Tss already created with id {_tssId}");

                // Existing TSS: a CREATED one is moved on to UNINITIALIZED and an UNINITIALIZED
                // one to INITIALIZED. An INITIALIZED one goes straight to the client lookup.
                if (tss.State == "CREATED")
                {
                    _logService.Information<FiskalyService>("Tss is in CREATED. ");

                    _logService.Information<FiskalyService>("Patching tss to state UNINITIALIZED.");
                    var patchResult = await UninitializeTssAsync();
                    if (patchResult != null)
                    {
                        return false;
                    }
                    // Updating the local state lets the next block carry a CREATED TSS on to
                    // INITIALIZED in the same run.
                    tss.State = "UNINITIALIZED";
                }

                if (tss.State == "UNINITIALIZED")
                {
                    _logService.Information<FiskalyService>("Patching tss to state INITIALIZED.");
                    var patchResult = await InitializeTssAsync();
                    // Only E_ADMIN_NOT_AUTHENTICATED is recovered from. The stored PUK resets the
                    // admin PIN to this instance's _pin, the admin logs in and the patch is
                    // retried once. Any other error code ends with false.
                    if (patchResult != null && patchResult.Code == "E_ADMIN_NOT_AUTHENTICATED")
                    {
                        var adminPin = await _secureStorage.GetAsync("TssPUK");
                        // Without the stored PUK the admin cannot be logged in, so initialization
                        // fails.
                        if (adminPin == null)
                        {
                            _logService.Warning<FiskalyService>("Admin puk is missing. Can't authorize admin.");
                            return false;
                        }

                        _logService.Information<FiskalyService>("Changing admin pin.");
                        if (!await ChangeAdminPinAsync(adminPin))
                        {
                            return false;
                        }

                        _logService.Information<FiskalyService>("Authenticate admin.");
                        if (!await AuthenticateAdminAsync())
                        {
                            return false;
                        }

                        _logService.Information<FiskalyService>("Patching tss to state INITIALIZED.");
                        patchResult = await InitializeTssAsync();
                        if (patchResult != null)
                        {
                            return false;
                        }
                    }
                    else if (patchResult != null)
                    {
                        return false;
                    }
                }

                _logService.Information<FiskalyService>("Getting tss client.");
                var clientList = await GetClientAsync();
                if (clientList == null)
                {
                    return false;
                }
                // Same metadata match as for the TSS; if no client of this TSS belongs to the
                // device, a new one is created.
                var client = clientList.Data.FirstOrDefault(x => x.Metadata.ContainsKey("deviceId") &&
                                                              x.Metadata.ContainsKey("deviceGuid") &&
                                                              x.Metadata["deviceId"] == _deviceId &&
                                                              x.Metadata["deviceGuid"] == _deviceGuid);
                if (client == null)
                {
                    _logService.Information<FiskalyService>("Creating tss client");
                    client = await CreateClientAsync();
                    if (client == null)
                    {
                        return false;
                    }
                }

                _clientId = client.Id;
            }

            _logService.Information<FiskalyService>($"Fiskaly service successfully initialized.");
            _isInitialized = true;
            return true;
        }

        /// <summary>
        /// Exchanges the API key and secret for a JWT at the auth resource, returning null after
        /// logging on a failure status or any exception. The transaction methods also call it when
        /// a request comes back 401.
        /// </summary>
        private async Task<FiskalyJwtToken> AuthenticateAsync()
        {
            try
            {
                var fiskalyAuthentication = new FiskalyAuthentication()
                {
                    ApiKey = _apiKey,
                    ApiSecret = _apiSecret
                };
                var requestContent = GetContent(ValueToJson(fiskalyAuthentication));

                using (var response = await _httpClient.PostAsync(NormalizeResource("auth"), requestContent))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        await LogErrorResponse(response, "Authentication failed.");
                        return null;
                    }

                    var responseString = await response.Content.ReadAsStringAsync();
                    var jwtToken = JsonToValue<FiskalyJwtToken>(responseString);
                    return jwtToken;
                }
            }
            catch (Exception e)
            {
                _logService.Exception<FiskalyService>("AuthenticateAsync failed.", e);
            }

            return null;
        }

        /// <summary>
        /// Sets the TSS admin PIN to _pin, authorized by the PUK; _tssId must already point at the
        /// TSS.
        /// </summary>
        private async Task<bool> ChangeAdminPinAsync(string adminPuk)
        {
            try
            {
                var fiskalyAdmin = new FiskalyAdmin()
                {
                    AdminPuk = adminPuk,
                    NewAdminPin = _pin
                };

                var requestContent = GetContent(ValueToJson(fiskalyAdmin));
                // Sent as an HttpRequestMessage whose PATCH method is built by name.
                var message = new HttpRequestMessage(new HttpMethod("PATCH"), NormalizeResource($"tss/{_tssId}/admin"))
                {
                    Content = requestContent
                };
                using (var response = await _httpClient.SendAsync(message))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        await LogErrorResponse(response, "Change admin pin failed.");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                _logService.Exception<FiskalyService>("ChangeAdminPinAsync failed.", e);
            }

            return false;
        }

        /// <summary>
        /// Logs in as TSS admin with _pin, which must equal the PIN ChangeAdminPinAsync set on this
        /// instance. InitAsync runs it before patching to INITIALIZED.
        /// </summary>
        private async Task<bool> AuthenticateAdminAsync()
        {
            try
            {
                var fiskalyAdminPin = new FiskalyAdminPin()
                {
                    AdminPin = _pin
                };

                var requestContent = GetContent(ValueToJson(fiskalyAdminPin));
                using (var response = await _httpClient.PostAsync(NormalizeResource($"tss/{_tssId}/admin/auth"), requestContent))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        await LogErrorResponse(response, "Authenticate admin failed.");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                _logService.Exception<FiskalyService>("AuthenticateAdminAsync failed.", e);
            }

            return false;
        }

        /// <summary>
        /// Ends the admin session with a bodiless POST, returning true on a success status and
        /// false after logging otherwise.
        /// </summary>
        private async Task<bool> LogoutAdminAsync()
        {
            try
            {
                using (var response = await _httpClient.PostAsync(NormalizeResource($"tss/{_tssId}/admin/logout"), null))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        await LogErrorResponse(response, "Logout admin failed.");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                _logService.Exception<FiskalyService>("LogoutAdminAsync failed.", e);
            }

            return false;
        }

        /// <summary>
        /// The client chooses the TSS id. _tssId is set to a fresh Guid before the PUT because the
        /// resource path is built from it, and it stays set even if the request fails.
        /// </summary>
        private async Task<FiskalyTss> CreateTssAsync()
        {
            try
            {
                _tssId = Guid.NewGuid();

                var metadata = new Dictionary<string, string>()
                {
                    { "deviceId", _deviceId },
                    { "deviceGuid", _deviceGuid }
                };

                var fiskalyTss = new FiskalyTssBody()
                {
                    Description = $"Tss for device {_deviceId}",
                    State = "INITIALIZED",
                    MetaData = metadata
                };

                var requestContent = GetContent(ValueToJson(fiskalyTss));
                // Not wrapped in using; the finally below disposes the response on both the
                // success and the failure path.
                var response = await _httpClient.PutAsync(NormalizeResource($"tss/{_tssId}"), requestContent);
                try
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        await LogErrorResponse(response, "Create tss failed");
                        return null;
                    }

                    var responseString = await response.Content.ReadAsStringAsync();
                    return JsonToValue<FiskalyTss>(responseString);
                }
                finally
                {
                    response?.Dispose();
                }
            }
            catch (Exception e)
            {
                _logService.Exception<FiskalyService>("CreateTssAsync failed.", e);
            }

            return null;
        }

        /// <summary>
        /// Lists every TSS visible to the token; InitAsync then filters them by device metadata.
        /// </summary>
        private async Task<FiskalyTssList> GetTssListAsync()
        {
            try
            {
                using (var response = await _httpClient.GetAsync(NormalizeResource("tss")))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        await LogErrorResponse(response, "Get tss list failed.");
                        return null;
                    }

                    var responseString = await response.Content.ReadAsStringAsync();
                    return this.JsonToValue<FiskalyTssList>(responseString);
                }
            }
            catch (Exception e)
            {
                _logService.Exception<FiskalyService>("GetTssListAsync failed.", e);
            }

            return null;
        }

        /// <summary>
        /// Lists the clients of the TSS in _tssId, so _tssId must be set first.
        /// </summary>
        private async Task<FiskalyClientList> GetClientAsync()
        {
            try
            {
                using (var response = await _httpClient.GetAsync(NormalizeResource($"tss/{_tssId}/client")))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        await LogErrorResponse(response, "Get client failed.");
                        return null;
                    }

                    var responseString = await response.Content.ReadAsStringAsync();
                    return this.JsonToValue<FiskalyClientList>(responseString);
                }
            }
            catch (Exception e)
            {
                _logService.Exception<FiskalyClientList>("GetTssListAsync failed.", e);
            }

            return null;
        }

        /// <summary>
        /// Both state helpers delegate to PatchTssAsync and share its rule of returning null for a
        /// success status.
        /// </summary>
        private async Task<FiskalyErrorResponse> UninitializeTssAsync()
        {
            return await PatchTssAsync(FiskalyState.Uninitialized());
        }

        private async Task<FiskalyErrorResponse> InitializeTssAsync()
        {
            return await PatchTssAsync(FiskalyState.Initialized());
        }

        /// <summary>
        /// Creates a client under _tssId with a fresh Guid as its id and serial number "ERS " plus
        /// the device id. It also writes the device metadata that InitAsync later matches on, and
        /// returns null after logging on failure.
        /// </summary>
        private async Task<FiskalyClient> CreateClientAsync()
        {
            try
            {
                var metadata = new Dictionary<string, string>()
                {
                    { "deviceId", _deviceId },
                    { "deviceGuid", _deviceGuid }
                };

                var response = await _httpClient.PutAsync(NormalizeResource($"tss/{_tssId}/client/{Guid.NewGuid()}"), GetContent(ValueToJson(new FiskalyClientBody
                {
                    SerialNumber = "ERS " + _deviceId,
                    MetaData = metadata
                })));

                using (response)
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        await LogErrorResponse(response, "Create client failed.");
                        return null;
                    }

                    var responseString = await response.Content.ReadAsStringAsync();
                    return JsonToValue<FiskalyClient>(responseString);
                }
            }
            catch (Exception e)
            {
                _logService.Exception<FiskalyService>("CreateClientAsync failed.", e);
            }

            return null;
        }

        /// <summary>
        /// Returns the parsed error body when the server rejects the state change, so InitAsync can
        /// check its Code, and null for a success status.
        /// </summary>
        private async Task<FiskalyErrorResponse> PatchTssAsync(FiskalyState state)
        {
            try
            {
                var requestContent = GetContent(ValueToJson(state));
                var message = new HttpRequestMessage(new HttpMethod("PATCH"), NormalizeResource($"tss/{_tssId}"))
                {
                    Content = requestContent
                };

                using (var response = await _httpClient.SendAsync(message))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return await LogErrorResponse(response, $"Patch transaction to state {state.State} failed.");
                    }

                    return null;
                }
            }
            catch (Exception e)
            {
                _logService.Exception<FiskalyService>("CreateTssAsync failed.", e);
            }

            return null;
        }

        /// <summary>
        /// Relies on the _clientId, _tssId and token left by InitAsync. A ticket without payments
        /// counts as success and sends nothing. Otherwise one transaction id is opened as ACTIVE
        /// and closed as FINISHED with the receipt amounts, and the finished transaction is
        /// returned as Data.
        /// </summary>
        public async Task<FiskalyResult> SendReceiptAsync(PosTicket posTicket)
        {
            if (!posTicket.GetObjectsOfType<PosTicketPayment>().Any())
            {
                _logService.Information<FiskalyService>("PosTicket does not have any objects of type PosTicketPayment. Creating transaction will not be executed.");
                // Data stays null here, so callers get Success without a signed transaction.
                return new FiskalyResult { Success = true };
            }

            // active
            Guid txGuid = Guid.NewGuid();
            // The metadata ties the transaction back to the ticket by its guid and number.
            var transactionBody = new FiskalyTransactionBody()
            {
                State = "ACTIVE",
                ClientId = _clientId,
                MetaData = new Dictionary<string, string>
                {
                    {"ticketGuid", posTicket.Guid.ToString() },
                    {"ticketNumber", posTicket.TicketNumber.ToString()}
                }
            };

            try
            {
                _logService.Information<FiskalyService>("Creating transaction with state: ACTIVE");

                var transaction = await CreateTransactionAsync(txGuid, transactionBody);

                // If opening fails, nothing is finished and Data stays null.
                if (transaction == null) return new FiskalyResult { Success = false, Data = null };

                // finish
                var fiskalyReceipt = new FiskalyReceipt
                {
                    ReceiptType = "RECEIPT",
                };

                // calculation of taxes
                foreach (var taxInformation in posTicket.GetObjectsOfType<PosTicketTaxInfo>())
                {
                    // Adds one entry per tax info. The amount gets two decimals with any comma
                    // turned into a dot, so 12.5 formatted as "12,50" under a comma-decimal
                    // culture is sent as "12.50". The rate is formatted without decimals, e.g. 19
                    // gives "19".
                    fiskalyReceipt.AmountsPerVatRate.Add(new FiskalyVatRateAmount
                    {
                        Amount = taxInformation.InclusiveAmount.ToString("0.00").Replace(",", "."),
                        VatRate = taxInformation.TaxRate.ToString("0"),
                    });
                }

                // calculation of payments
                var paymentTypeAmounts = GetPaymentTypeAmounts(posTicket);
                // Only payments that GetPaymentTypeAmounts maps are listed; an unsuccessful EFT
                // payment adds none.
                if (paymentTypeAmounts.Any())
                {
                    fiskalyReceipt.AmountsPerPaymentType.AddRange(paymentTypeAmounts);
                }

                _logService.Information<FiskalyService>("Creating transaction with state: FINISHED");

                var fiskalyTransaction = new FiskalyFinishTransactionBody
                {
                    State = "FINISHED",
                    ClientId = _clientId,
                    Schema = new FiskalySchema
                    {
                        StandardV1 = new FiskalyStandardV1Schema
                        {
                            Receipt = fiskalyReceipt,
                        }
                    }
                };

                // The ACTIVE response supplies the revision that the finish request builds on.
                transaction = await FinishTransactionAsync(txGuid, transaction, fiskalyTransaction);

                return new FiskalyResult { Success = transaction != null, Data = transaction };
            }
            catch (Exception exception)
            {
                // Exceptions from the two transaction calls, which have no handler of their own,
                // end here as a failed result.
                _logService?.Error<Exception>(exception, "Failed to process transaction.");
                return new FiskalyResult { Success = false, Data = null };
            }
        }

        /// <summary>
        /// Opens the transaction with tx_revision=1 and retries only on a 401: the token is
        /// renewed, the shared Authorization header is replaced and the same PUT is repeated with
        /// attempt + 1. The guard returns null once attempt passes 3, so at most four PUTs go out.
        /// Other failures are logged and return null; exceptions propagate to SendReceiptAsync.
        /// </summary>
        private async Task<FiskalyTransaction> CreateTransactionAsync(Guid txGuid, FiskalyTransactionBody transactionBody, int attepmt = 0)
        {
            if (attepmt > 3) return null;

            using (var response = await _httpClient.PutAsync(NormalizeResource($"tss/{_tssId}/tx/{txGuid}?tx_revision=1"), GetContent(ValueToJson(transactionBody))))
            {
                if (!response.IsSuccessStatusCode)
                {
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        var tokenResponse = await AuthenticateAsync();

                        if (tokenResponse != null)
                        {
                            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenResponse.AccessToken);
                            return await CreateTransactionAsync(txGuid, transactionBody, attepmt + 1);
                        }

                        // A 401 whose re-authentication also fails gives up without logging the
                        // response body.
                        return null;
                    }

                    await LogErrorResponse(response, "Activate transaction failed.");
                    return null;
                }

                var responseString = await response.Content.ReadAsStringAsync();
                var transaction = JsonToValue<FiskalyTransaction>(responseString);
                return transaction;
            }
        }

        /// <summary>
        /// Closes the transaction at the revision after transaction.LatestRevision, e.g. 1 from the
        /// ACTIVE response gives tx_revision=2. Retries reuse the same transaction, so each one
        /// sends the same revision. The 401 handling and the four-request limit match
        /// CreateTransactionAsync.
        /// </summary>
        private async Task<FiskalyTransaction> FinishTransactionAsync(Guid txGuid, FiskalyTransaction transaction, FiskalyFinishTransactionBody fiskalyFinishTransaction, int attepmt = 0)
        {
            if (attepmt > 3) return null;

            var txRevision = transaction.LatestRevision + 1;
            using (var response = await _httpClient.PutAsync(NormalizeResource($"tss/{_tssId}/tx/{txGuid}?tx_revision={txRevision}"), GetContent(ValueToJson(fiskalyFinishTransaction))))
            {
                if (!response.IsSuccessStatusCode)
                {
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        var tokenResponse = await AuthenticateAsync();

                        if (tokenResponse != null)
                        {
                            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", tokenResponse.AccessToken);
                            return await FinishTransactionAsync(txGuid, transaction, fiskalyFinishTransaction, attepmt + 1);
                        }

                        return null;
                    }

                    await LogErrorResponse(response, "Finish transaction failed.");
                    return null;
                }

                var responseString = await response.Content.ReadAsStringAsync();
                var finishedTransaction = JsonToValue<FiskalyTransaction>(responseString);
                return finishedTransaction;
            }
        }

        /// <summary>
        /// Looks up this device's TSS through the V1 client. If it is INITIALIZED and its Version
        /// starts with "1", PUTs the DISABLED state to it as UTF-8 JSON bytes. Does nothing on UWP,
        /// and logs any exception rather than throwing.
        /// </summary>
        public void DisableDeprecatedV1TssIfExist()
        {
            if (_platformFeatures.IsUwp) return;

            try
            {
                _logService.Information<FiskalyErrorResponse>("Disabling V1 TSS");

                var tssList = _fiskalyV1Client.Request<FiskalyTssList>("GET", "tss", null);
                // A null list means no V1 data came back, so nothing is disabled.
                if (tssList == null) return;

                var tss = tssList.Data.FirstOrDefault(x => x.Metadata.ContainsKey("deviceId") &&
                                                        x.Metadata.ContainsKey("deviceGuid") &&
                                                        x.Metadata["deviceId"] == _deviceId &&
                                                        x.Metadata["deviceGuid"] == _deviceGuid);

                if (tss != null && tss.State == FiskalyState.InitializedState && tss.Version.StartsWith("1"))
                {
                    _logService.Information<FiskalyErrorResponse>($"V1 TSS with id {tss.Id} will be disabled");

                    var jsonContent = JsonConvert.SerializeObject(FiskalyState.Disabled());
                    var payload = Encoding.UTF8.GetBytes(jsonContent);

                    // A null response from the V1 client is taken as failure.
                    bool result = _fiskalyV1Client.Request<FiskalyTss>("PUT", $"tss/{tss.Id}", payload) != null;
                    if (!result)
                    {
                        _logService?.Error<FiskalyErrorResponse>("Failed to disable V1 TSS");
                        return;
                    }
                    _logService.Information<FiskalyErrorResponse>($"V1 TSS with id {tss.Id} disabled successfully");
                }
            }
            catch (Exception ex)
            {
                _logService.Exception<FiskalyErrorResponse>("V1 TSS not found.", ex);
            }
        }

        /// <summary>
        /// Maps each payment to its own entry rather than summing by type, so two cash payments
        /// give two CASH entries. Cash becomes CASH; custom, food ticket and successful EFT
        /// payments become NON_CASH. Failed EFT payments and any other payment type are left out.
        /// </summary>
        private List<FiskalyPaymentTypeAmount> GetPaymentTypeAmounts(PosTicket posTicket)
        {
            var payments = new List<FiskalyPaymentTypeAmount>();

            posTicket.GetObjectsOfType<PosTicketPayment>().ToList().ForEach(basePayment =>
            {
                FiskalyPaymentTypeAmount fiskalyPaymentTypeAmount = null;

                switch (basePayment)
                {
                    case PosTicketCashPayment cashPayment:
                        fiskalyPaymentTypeAmount = CreateFiskalyPaymentTypeAmount(cashPayment, "CASH");
                        break;
                    case PosTicketCustomPayment _:
                    case PosTicketFoodTicketPayment _:
                        fiskalyPaymentTypeAmount = CreateFiskalyPaymentTypeAmount(basePayment, "NON_CASH");
                        break;
                    case PosTicketEftPayment eftPayment:
                        if (eftPayment.Successful)
                        {
                            fiskalyPaymentTypeAmount = CreateFiskalyPaymentTypeAmount(eftPayment, "NON_CASH");
                        }
                        break;
                }

                if (fiskalyPaymentTypeAmount != null)
                {
                    payments.Add(fiskalyPaymentTypeAmount);
                }
            });

            return payments;
        }

        /// <summary>
        /// The amount uses the same two-decimal, dot-separated format as the tax amounts; a null
        /// currency is sent as "EUR".
        /// </summary>
        private static FiskalyPaymentTypeAmount CreateFiskalyPaymentTypeAmount(PosTicketPayment eftPayment, string type)
        {
            return new FiskalyPaymentTypeAmount
            {
                Amount = eftPayment.Amount.ToString("0.00").Replace(",", "."),
                CurrencyCode = eftPayment.Currency ?? "EUR",
                PaymentType = type
            };
        }

        /// <summary>
        /// Joins base and resource with exactly one slash, e.g. base "x/api/" and resource "/tss"
        /// give "x/api/tss". A null resource leaves the base followed by "/".
        /// </summary>
        private string NormalizeResource(string resource)
        {
            return $"{_url.TrimEnd('/')}/{resource?.TrimStart('/')}";
        }

        /// <summary>
        /// Reads the response body, parses it with FiskalyErrorResponse.FromString, logs it after
        /// the message and returns the parsed error so PatchTssAsync can pass it on.
        /// </summary>
        private async Task<FiskalyErrorResponse> LogErrorResponse(HttpResponseMessage response, string message)
        {
            var fiskalyError = FiskalyErrorResponse.FromString(await response.Content.ReadAsStringAsync());
            _logService.Error<FiskalyService>($"{message}. {fiskalyError}");
            return fiskalyError;
        }

        private TValue JsonToValue<TValue>(string json)
        {
            return JsonConvert.DeserializeObject<TValue>(json);
        }

        /// <summary>
        /// Every request body goes out as UTF-8 application/json.
        /// </summary>
        private static StringContent GetContent(string value)
        {
            return new StringContent(value, Encoding.UTF8, "application/json");
        }

        private static string ValueToJson<TValue>(TValue value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
