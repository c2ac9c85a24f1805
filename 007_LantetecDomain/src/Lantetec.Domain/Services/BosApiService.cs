/*
 * Wraps the back-office HTTP API used by the device, turning each operation into a call on an
 * HttpManager that is built lazily and reused. Most public methods call the parameterless
 * GetHttpClient, which creates the shared instance client on first use through
 * InitializeHttpClient, applies device and token headers through SetupHeadersAsync, and then
 * refreshes per-request headers from the injected global state before every call. A second, static
 * client is used by the URL-taking methods, which talk to an arbitrary base address without those
 * headers. Responses are mostly deserialized by HttpManager, and failures surface as exceptions,
 * except in UpdateKitchenState and DownloadInvoice, which catch them.
 */
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.Models;
using Alvono.Base.PosTicket;
using Alvono.Forms.ViewModels;
using Lantetec.Domain.Data;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Alvono.Base.Base.Enums;
using Alvono.Base.PosTicket.Base;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using QuabeZo.Shared.Models;
using QuabeZo.Shared.Models.Loyalty;
using QuabeZo.Shared.Models.Orders;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using Alvono.Forms.Services;
using Alvono.Base.ApiComunication;
using Newtonsoft.Json;

namespace Lantetec.Domain.Services
{
    /// <summary>
    /// Holds two clients: an instance client tied to the configured web URL and carrying device
    /// headers, and a static client keyed only by base address.
    /// </summary>
    public class BosApiService : IDisposable
    {
        private IGlobalState _globalState;
        private readonly IAppInfo _appInfo;
        private readonly IUserRepository _userRepository;
        private readonly ILogService _logService;
        private readonly IMainThreadService _mainThreadService;
        private readonly INavigationService _navigationService;
        private readonly NetworkService _networkService;
        private readonly HttpManagerInterceptor _httpMagerInterceptor;
        /// <summary>
        /// Created on demand by InitializeHttpClient; setting it to null makes the next
        /// GetHttpClient call build a fresh one with default settings.
        /// </summary>
        private HttpManager _httpClient;
        /// <summary>
        /// Static, so it is shared by every BosApiService instance; disposing any instance also
        /// disposes this shared client.
        /// </summary>
        private static HttpManager _simpleHttpClient;


        public BosApiService(IGlobalState globalState, IAppInfo appInfo, IUserRepository userRepository, ILogService logService, IMainThreadService mainThreadService, INavigationService navigationService, NetworkService networkService, HttpManagerInterceptor httpMagerInterceptor)
        {
            _globalState = globalState;
            _appInfo = appInfo;
            _userRepository = userRepository;
            _logService = logService;
            _mainThreadService = mainThreadService;
            _navigationService = navigationService;
            _networkService = networkService;
            _httpMagerInterceptor = httpMagerInterceptor;
        }

        /// <summary>
        /// Disposes both clients and clears the fields so a later call rebuilds them; any exception
        /// during disposal is logged rather than thrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _httpClient?.Dispose();
                _httpClient = null;
                _simpleHttpClient?.Dispose();
                _simpleHttpClient = null;
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex);
            }
        }
        /// <summary>
        /// Returns the raw response body as a string, without deserialization.
        /// </summary>
        public async Task<string> GetVersion()
        {
            var httpClient = await GetHttpClient();

            return await httpClient.GetStringAsync("mobile/getversion");
        }
        public async Task<string> GetIdentityCertificate()
        {
            var httpClient = await GetHttpClient();
            return await httpClient.GetStringAsync("mobile/getIdentityCertificate");
        }
        public async Task<string> GetAuthorizationCertificate()
        {
            var httpClient = await GetHttpClient();
            return await httpClient.GetStringAsync("mobile/getAuthorizationCertificate");
        }
        public async Task<string> GetAuthorizationPassword()
        {
            var httpClient = await GetHttpClient();
            return await httpClient.GetStringAsync("mobile/getAuthorizationPassword");
        }
        /// <summary>
        /// Sends the database bytes as the request body through HttpManager's byte-array overload.
        /// </summary>
        public async Task SaveMobileDatabase(byte[] dbFile)
        {
            var httpClient = await GetHttpClient();
            await httpClient.PostAsync("mobile/saveMobileDatabase", dbFile);
        }
        /// <summary>
        /// Uploads a file by streaming it from disk rather than loading it into memory; the file
        /// stays open until the request finishes.
        /// </summary>
        public async Task UploadFile(string filename)
        {
            using (FileStream fs = File.OpenRead(filename))
            {
                var streamContent = new StreamContent(fs);
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "api/mobile/uploadMobileDatabase");

                request.Content = streamContent;
                // Clearing the field forces GetHttpClient to build a new client, so the 20-minute
                // timeout below is set on an instance that has not been used yet.
                _httpClient = null;
                var fenritixClient = await GetHttpClient();
                fenritixClient.Timeout = TimeSpan.FromMinutes(20);
                using (var response = await fenritixClient.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                }
                // Clearing the field again means the next ordinary call gets a client with the
                // default timeout instead of this long-timeout one.
                _httpClient = null;
            }
        }

        /// <summary>
        /// Same upload as UploadFile but from a caller-supplied stream, with the file name escaped
        /// into the query string and cancellation passed to SendAsync; the caller keeps ownership
        /// of the stream.
        /// </summary>
        public async Task UploadStream(Stream file, string fileName, CancellationToken token)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, $"api/mobile/uploadMobileDatabase?fileName={Uri.EscapeDataString(fileName)}");
            request.Content = new StreamContent(file);
            _httpClient = null;
            var fenritixClient = await GetHttpClient();
            fenritixClient.Timeout = TimeSpan.FromMinutes(20);
            using (var response = await fenritixClient.SendAsync(request, token))
            {
                response.EnsureSuccessStatusCode();
            }
            _httpClient = null;
        }

        public async Task<bool> DisableDevice(int deviceId)
        {
            var httpClient = await GetHttpClient();
            return await httpClient.GetAsync<bool>($"mobile/disableDevice?deviceId={deviceId}", true);
        }

        /// <summary>
        /// Builds the query string step by step, adding each filter only when it is supplied; page
        /// and pageSize are always sent.
        /// </summary>
        public async Task<PagedList<PosOrder>> GetOrders(
            int page,
            int pageSize,
            int? customerId,
            IEnumerable<OrderState> orderStates,
            DateTime? dateTime,
            string orderNumber)
        {
            var url = $"PosOrders?page={page}&pageSize={pageSize}";

            if (customerId.HasValue)
            {
                url += $"&customerId={customerId.Value}";
            }

            if (orderStates?.Any() == true)
            {
                // Each state becomes its own repeated parameter with the enum's integer value, so
                // two states produce two orderStates entries.
                url += string.Join("", orderStates.Select(x => $"&orderStates={(int)x}"));
            }

            if (dateTime != null)
            {
                // Filters a whole calendar day: a value at 15:30 is cut back to that day's
                // midnight, converted to UTC for fromUtc, and toUtc is that midnight plus 24
                // hours, also in UTC; both are round-trip formatted and escaped.
                url += $"&fromUtc={Uri.EscapeDataString(dateTime.Value.Date.ToUniversalTime().ToString("o"))}&toUtc={Uri.EscapeDataString(dateTime.Value.Date.AddHours(24).ToUniversalTime().ToString("o"))}";
            }

            if (!string.IsNullOrEmpty(orderNumber))
            {
                url += $"&orderNumber={orderNumber}";
            }

            var httpClient = await GetHttpClient();

            return await httpClient.GetAsync<PagedList<PosOrder>>(url, true);
        }
        public async Task<PosOrderDetail> GetOrder(Guid guid)
        {
            var httpClient = await GetHttpClient();

            return await httpClient.GetAsync<PosOrderDetail>($"PosOrders/{guid}/detail", true);
        }
        /// <summary>
        /// The server returns each parked order as a JSON string; each one is deserialized to a
        /// Sale lazily, when the returned sequence is enumerated.
        /// </summary>
        public async Task<IEnumerable<Sale>> GetParkedOrders(int locationId)
        {
            var httpClient = await GetHttpClient();

            var posOrders = await httpClient.GetAsync<IEnumerable<string>>($"PosOrders/parked?locationId={locationId}", true);
            return posOrders.Select(s => s.Deserialize<Sale>());
        }
        /// <summary>
        /// Returns summary DTOs directly instead of full serialized sales, from the separate
        /// parked2 endpoint.
        /// </summary>
        public async Task<IEnumerable<ParkedOrderDto>> GetParkedOrdersOverview(int locationId)
        {
            var httpClient = await GetHttpClient();

            return await httpClient.GetAsync<IEnumerable<ParkedOrderDto>>($"PosOrders/parked2?locationId={locationId}", true);
        }
        /// <summary>
        /// Like GetParkedOrders, this maps each returned JSON string to a Sale only when the result
        /// is enumerated.
        /// </summary>
        public async Task<IEnumerable<Sale>> GetOrdersForRefund(string transactionIdentifier)
        {
            var httpClient = await GetHttpClient();

            var posOrders = await httpClient.GetAsync<IEnumerable<string>>($"PosOrders/{transactionIdentifier}/refund", true);
            return posOrders.Select(s => s.Deserialize<Sale>());
        }
        /// <summary>
        /// Fetches a single serialized sale and deserializes it immediately.
        /// </summary>
        public async Task<Sale> RestoreOrder(Guid guid)
        {
            var httpClient = await GetHttpClient();

            var posOrder = await httpClient.GetAsync<string>($"PosOrders/{guid}/restore", true);
            return posOrder.Deserialize<Sale>();
        }
        public async Task<OrderReservationResult> ReserveOrder(Guid guid)
        {
            var httpClient = await GetHttpClient();

            return await httpClient.PostAsync<OrderReservationResult>($"PosOrders/{guid}/reserve", true, true);
        }

        /// <summary>
        /// Reports success as a boolean instead of throwing: any failure, including from building
        /// the client, is logged with the line and target state and returns false.
        /// </summary>
        public async Task<bool> UpdateKitchenState(Guid guid, Guid lineGuid, PosTicketOrderKitchenState state)
        {
            try
            {
                var updateKitchenState = new UpdateKitchenState
                {
                    SaleGuid = guid,
                    SaleLineGuid = lineGuid,
                    KitchenState = state
                };

                await (await GetHttpClient()).PutAsync($"/api/PosOrders/{guid}/orderlines/{lineGuid}/editKitchenState", updateKitchenState, true);
                return true;
            }
            catch (Exception ex)
            {
                _logService.Exception<BosApiService>(ex, false, nameof(UpdateKitchenState), $"Failed to update kitchenState for orderLine {lineGuid} to state {state} ");
                return false;
            }
        }

        /// <summary>
        /// Disposes and drops the existing instance client first, so activation goes through a
        /// newly built client whose base address and headers are read from the current global
        /// state.
        /// </summary>
        public async Task<DeviceActivationResponseDto> Activate(string activationCode, DeviceTypeEnum deviceTypeEnum = DeviceTypeEnum.Pos)
        {
            _httpClient?.Dispose();
            _httpClient = null;
            var httpClient = await GetHttpClient();


            // The device type enum is written into the query by its name, for example
            // deviceType=Pos for the default.
            return await httpClient.GetAsync<DeviceActivationResponseDto>(
                $"DeviceActivations/activate/{activationCode}?deviceType={deviceTypeEnum}", true);
        }

        /// <summary>
        /// Returns export records from idFrom onward; GetUpdatesPaged below adds a page size and
        /// returns a paged wrapper instead.
        /// </summary>
        public async Task<List<FenritixExport>> GetUpdates(long idFrom)
        {
            var httpClient = await GetHttpClient();

            return await httpClient.GetAsync<List<FenritixExport>>($"fenritixexports/GetUpdates?idFrom={idFrom}", true);
        }

        public async Task<FenritixExportPaged> GetUpdatesPaged(long idFrom, int pageSize)
        {
            var httpClient = await GetHttpClient();

            return await httpClient.GetAsync<FenritixExportPaged>($"fenritixexports/GetUpdatesPaged?idFrom={idFrom}&pageSize={pageSize}", true);
        }

        /// <summary>
        /// Sends the ticket as a serialized string body rather than letting HttpManager serialize
        /// the object.
        /// </summary>
        public async Task<StorePosTicketResponseDto> Store(PosTicket posTicket)
        {
            var httpClient = await GetHttpClient();

            var result = await httpClient.PostAsync<string, StorePosTicketResponseDto>("PosTicket/store2", posTicket.Serialize(), true, true);

            return result;
        }

        public async Task<List<PosTicket>> GetPosTicketsOfCustomer(string customerReference)
        {
            var httpClient = await GetHttpClient();
            // The customer reference is appended to the URL as given.
            var posTickets = await httpClient.GetAsync<List<PosTicket>>("PosTicket/GetPosTicketsOfCustomer?customerReference=" + customerReference, true);
            return posTickets;
        }

        public async Task<List<PosTicket>> GetPosTicketsOfLocation(int locationId)
        {
            var httpClient = await GetHttpClient();
            var posTickets = await httpClient.GetAsync<List<PosTicket>>($"PosTicket/GetPosTicketsOfLocation?locationId={locationId}", true);
            return posTickets;
        }

        public async Task<List<PosTicket>> GetPosTicketsForRefund(string transactionIdentifier)
        {
            var httpClient = await GetHttpClient();
            var posTickets = await httpClient.GetAsync<List<PosTicket>>($"PosTicket/GetPosTicketsForRefund?transactionIdentifier={transactionIdentifier}", true);

            return posTickets;
        }

        /// <summary>
        /// Posts to the same ReleasePosTicketRestoreLock endpoint as ReleasePosTicketRestoreLock,
        /// so the two methods send identical requests.
        /// </summary>
        public async Task<bool> ReleasePosTicket(PosTicketReservation reservation)
        {
            var httpClient = await GetHttpClient();

            return await httpClient.PostAsync<PosTicketReservation, bool>("PosTicket/ReleasePosTicketRestoreLock", reservation, true, true);
        }

        /// <summary>
        /// Reserves several tickets in one request and returns a single enum result for the whole
        /// batch.
        /// </summary>
        public async Task<PosTicketReservationEnum> ReservePosTicketsForRestore(List<PosTicketReservation> reservations)
        {
            var httpClient = await GetHttpClient();

            return await httpClient.PostAsync<List<PosTicketReservation>, PosTicketReservationEnum>("PosTicket/ReservePosTicketsForRestore", reservations, true, true);
        }

        public async Task<bool> ReleasePosTicketRestoreLock(PosTicketReservation reservation)
        {
            var httpClient = await GetHttpClient();

            return await httpClient.PostAsync<PosTicketReservation, bool>("PosTicket/ReleasePosTicketRestoreLock", reservation, true, true);
        }

        /// <summary>
        /// Sends the filter as the POST body and receives one page of journal tickets.
        /// </summary>
        public async Task<PagedList<JournalPosTicket>> GetPosTickets(Filter filter)
        {
            var httpClient = await GetHttpClient();
            var posTicketReference = await httpClient.PostAsync<Filter, PagedList<JournalPosTicket>>("PosTicket/GetPosTickets", filter, true, true);
            return posTicketReference;
        }

        /// <summary>
        /// Single-ticket reservation for restore through the ReservePosTicketForRestore2 endpoint;
        /// ReservePosTicketForRefund below is the same call against the refund endpoint.
        /// </summary>
        public async Task<TransactionReservationResult> ReservePosTicketForRestore(PosTicketReservation reservation)
        {
            var httpClient = await GetHttpClient();
            return await httpClient.PostAsync<PosTicketReservation, TransactionReservationResult>("PosTicket/ReservePosTicketForRestore2", reservation, true, true);
        }

        public async Task<TransactionReservationResult> ReservePosTicketForRefund(PosTicketReservation reservation)
        {
            var httpClient = await GetHttpClient();
            return await httpClient.PostAsync<PosTicketReservation, TransactionReservationResult>("PosTicket/ReservePosTicketForRefund2", reservation, true, true);
        }

        /// <summary>
        /// The barcode is placed in the URL path; the extra braces only add a nested block and
        /// change nothing.
        /// </summary>
        public async Task<PosLoyaltyCardInfoDto> GetLoyaltyCardInfo(string barcode)
        {
            {
                return await (await GetHttpClient()).GetAsync<PosLoyaltyCardInfoDto>($"posloyalty/{barcode}/cardInfo", true);
            }
        }
        public async Task ActivateLoyaltyCard(string barcode, ActivateCardDto activateCardDto)
        {
            {
                await (await GetHttpClient()).PutAsync($"posloyalty/{barcode}/activate", activateCardDto, true);
            }
        }

        public async Task RedeemPointsAsync(string barcode, LoyaltyRedeemPointsDto loyaltyRedeemPointsDto)
        {
            {
                await (await GetHttpClient()).PutAsync($"posloyalty/{barcode}/redeem", loyaltyRedeemPointsDto, true);
            }
        }

        /// <summary>
        /// Routed through ExecuteRequest, so a failure yields an ApiResult carrying the error
        /// message and a default byte array instead of an exception.
        /// </summary>
        public async Task<BosApi.ApiResult<byte[]>> DownloadInvoice(Sale sale)
        {
            return await ExecuteRequest(async () =>
            {
                var response = await GetHttpClient();
                return await response.PostAsyncWithByteArray("posinvoices/generate", sale.Serialize());
            });
        }

        /// <summary>
        /// Runs the request and captures its outcome: Value is set on success; on any exception the
        /// defaultValue stays, ErrorMessage holds the exception message, and a warning is logged
        /// under the calling member's name supplied by CallerMemberName.
        /// </summary>
        private async Task<BosApi.ApiResult<T>> ExecuteRequest<T>(Func<Task<T>> execute, T defaultValue = default, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            var result = new BosApi.ApiResult<T>(defaultValue);

            try
            {
                result.Value = await execute();
            }
            catch (Exception e)
            {
                result.ErrorMessage = e.Message;
                _logService.Warning<BosApiService>(e.GetAllMessages(), memberName);
            }
            return result;
        }

        /// <summary>
        /// Posts the search criteria and returns the matching customers as a list.
        /// </summary>
        public async Task<List<CustomerDto>> Search(CustomerSearch query)
        {
            var httpClient = await GetHttpClient();
            var document = await httpClient.PostAsync<CustomerSearch, List<CustomerDto>>("customers/search", query, true, true);
            return document;
        }

        public async Task<List<CustomerSale>> GetCustomerSales(int customerId, int page, int pageSize)
        {
            var httpClient = await GetHttpClient();
            var sales = await httpClient.GetAsync<List<CustomerSale>>($"customers/{customerId}/sales?page={page}&pageSize={pageSize}", true);
            return sales;
        }

        public async Task<Dictionary<string, decimal>> GetTopSellingProducts()
        {
            var httpClient = await GetHttpClient();
            return await httpClient.GetAsync<Dictionary<string, decimal>>("mobilestatistics/topsellingproducts", true);
        }
        public async Task<Dictionary<DateTime, decimal>> GetSalesStatistics()
        {
            var httpClient = await GetHttpClient();
            return await httpClient.GetAsync<Dictionary<DateTime, decimal>>("mobilestatistics/sale", true);
        }

        /// <summary>
        /// Uses the static client at the configured web URL, so this check goes out without the
        /// device, token and user headers the instance client carries.
        /// </summary>
        public async Task<bool> IsAlive()
        {
            return await GetHttpClient(_globalState.WebUrl).GetAsync<bool>("service/isalive", true);
        }

        /// <summary>
        /// These screen and sale methods take a full base URL each call and reuse the static client
        /// while that URL stays the same.
        /// </summary>
        public Task<string> GetScreen(string url)
        {
            return GetHttpClient(url).GetStringAsync("screen/get");
        }

        public Task<string> PostScreen(string url, string pageName)
        {
            return GetHttpClient(url).PostAsync("screen/post", pageName);
        }

        public Task<string> GetSale(string url)
        {
            return GetHttpClient(url).GetStringAsync("sale/get");
        }

        public Task<string> PostSale(string url, string jsonSale)
        {
            return GetHttpClient(url).PostAsync("sale/post", jsonSale);
        }
        /// <summary>
        /// Each item id becomes a repeated query parameter: locationId 3 with ids 10 and 11 gives
        /// locationId=3&amp;itemIds=10&amp;itemIds=11; an empty id list sends only locationId.
        /// </summary>
        public async Task<List<ItemStockDto>> GetItemStockInfoAsync(int locationId, IEnumerable<long> itemIds)
        {
            var itemStocks = await (await GetHttpClient()).GetAsync<List<ItemStockDto>>($"ItemStock/GetItemStockForLocation?locationId={locationId}{string.Join("", itemIds.Select(x => $"&itemIds={x}"))}", true);

            return itemStocks;
        }

        public async Task<List<ItemLocationStockDto>> GetItemStockLocationInfoAsync(long itemId)
        {
            var itemStocks = await (await GetHttpClient()).GetAsync<List<ItemLocationStockDto>>($"ItemStock/GetItemStock?itemId={itemId}", true);
            return itemStocks;
        }

        public async Task<byte[]> GetSecondScreenImage(string storeItemId)
        {
            var imageData = await (await GetHttpClient()).GetAsync<byte[]>($"mobile/GetSecondScreenImage?storeId={storeItemId}", true);

            return imageData;
        }

        /// <summary>
        /// Returns the static client, creating it for the given URL or replacing it when the URL
        /// changes; the check compares against BaseAddress.AbsoluteUri, so it matches only when url
        /// is given in that normalized form.
        /// </summary>
        private HttpManager GetHttpClient(string url, int? timeoutInSeconds = null)
        {
            if (_simpleHttpClient == null)
            {
                _simpleHttpClient = new HttpManager(new HttpClient
                {
                    BaseAddress = new Uri(url),
                });
            }
            else if (_simpleHttpClient.BaseAddress.AbsoluteUri != url)
            {
                // The old client is disposed before replacement, so the previous instance must not
                // be used after switching addresses.
                _simpleHttpClient.Dispose();
                _simpleHttpClient = new HttpManager(new HttpClient
                {
                    BaseAddress = new Uri(url),
                });
            }
            return _simpleHttpClient;
        }

        /// <summary>
        /// Sets up the instance client, then refreshes every header from global state on each call
        /// so values such as shift, user and last sync reflect the moment of the request.
        /// </summary>
        private async Task<HttpManager> GetHttpClient(int? timeoutInSeconds = null)
        {
            // Initialization must come first because SetupHeadersAsync writes headers onto
            // _httpClient and needs it to exist.
            InitializeHttpClient(_globalState);
            await SetupHeadersAsync(_globalState);

            if (_globalState.LoggedUser != null)
            {
                // Looks the logged-in user up in the local repository to see if the account has
                // been disabled; in that case null is returned instead of a client.
                var userDto = _userRepository.Get(_globalState.LoggedUser.Id);

                if (userDto != null && userDto.IsDisabled)
                {
                    // the home screen (HomeViewModel, LogoutAfterInit) that logs the disabled user out is not in the build yet
                    return null;
                }
            }

            // The interceptor is attached on every call and applies to all requests made through
            // this client.
            _httpClient.SetInterceptor(_httpMagerInterceptor);
            _httpClient.AddOrUpdateHeader("Accept-Language", _globalState.SelectedLanguageCode);
            _httpClient.AddOrUpdateHeader("CurrentScreen", _globalState.CurrentScreen);
            _httpClient.AddOrUpdateHeader("LastTicketNumber", _globalState.LastTicketNumber.ToString());
            _httpClient.AddOrUpdateHeader("ShiftId", _globalState.ShiftId.ToString());
            _httpClient.AddOrUpdateHeader("LastSyncId", _globalState.LastSyncId.ToString());
            // An empty LastSyncDate header is sent when no sync date exists, so the header is
            // always present and replaces any earlier value.
            _httpClient.AddOrUpdateHeader("LastSyncDate",
                _globalState.LastSyncDate == null
                    ? string.Empty
                    : _globalState.LastSyncDate.Value.ToUniversalTime().ToString("o"));

            // Longitude and latitude headers are added only when a value exists; when the position
            // becomes unknown, the last sent value stays on the client.
            var longitude = _globalState.Longitude?.ToString();
            if (!string.IsNullOrEmpty(longitude))
            {
                _logService.Debug<BosApiService>($"GetHttpClient(), Longitude={longitude}");
                _httpClient.AddOrUpdateHeader("Longitude", longitude);
            }

            var latitude = _globalState.Latitude?.ToString();
            if (!string.IsNullOrEmpty(latitude))
            {
                _logService.Debug<BosApiService>($"GetHttpClient(), Latitude={latitude}");
                _httpClient.AddOrUpdateHeader("Latitude", latitude);
            }

            _httpClient.AddOrUpdateHeader("LocationId", _globalState.LocationId.ToString());
            _httpClient.AddOrUpdateHeader("StartTime", _globalState.StartTime.ToUniversalTime().ToString("o"));
            // ShiftStart is likewise only set when present, so a value from an earlier shift
            // remains until overwritten.
            if (_globalState.ShiftStart != null)
            {
                _httpClient.AddOrUpdateHeader("ShiftStart",
                    _globalState.ShiftStart.Value.ToUniversalTime().ToString("o"));
            }

            // UserId is always written, with an empty value when nobody is logged in, so a
            // previous user's id does not linger.
            if (_globalState.LoggedUser != null)
            {
                _httpClient.AddOrUpdateHeader("UserId", _globalState.LoggedUser.Id.ToString());
            }
            else
            {
                _httpClient.AddOrUpdateHeader("UserId", string.Empty);
            }

            // Only applied when a timeout is passed; otherwise the client keeps whatever timeout
            // it already has.
            if (timeoutInSeconds != null)
            {
                _httpClient.Timeout = new TimeSpan(0, 0, timeoutInSeconds.Value);
            }

            return _httpClient;
        }

        /// <summary>
        /// Creates the instance client once; later calls return immediately. The base address comes
        /// from the _globalState field's WebUrl.
        /// </summary>
        public void InitializeHttpClient(IGlobalState globalState)
        {
            if (_httpClient != null)
            {
                return;
            }

            var httpClient = new HttpClient
            {
                BaseAddress = new Uri(_globalState.WebUrl),
            };

            _httpClient = new HttpManager(httpClient);

            // The local IP is read only when the client is created and added as a default header,
            // so an address change takes effect only after the client is rebuilt.
            var ipAddress = _networkService.GetLocalIP();
            _logService.Information(this, "Retrieved IP " + ipAddress);

            if (ipAddress != null)
            {
                _httpClient.DefaultRequestHeaders.Add("IpAddress", ipAddress);
            }
        }

        /// <summary>
        /// Writes authentication and device identity headers; the API token is awaited from global
        /// state on every call, so a refreshed token is picked up.
        /// </summary>
        public async Task SetupHeadersAsync(IGlobalState globalState)
        {
            _httpClient.AddOrUpdateHeader("ApiToken", await globalState.GetApiToken());
            _httpClient.AddOrUpdateHeader("CompanyId", globalState.CompanyId.ToString());
            _httpClient.AddOrUpdateHeader("DeviceId", globalState.DeviceId.ToString());
            _httpClient.AddOrUpdateHeader("Version", $"{_appInfo.GetVersion()}-{_appInfo.GetBuild()}");
            // An empty string replaces a missing hardware id so the header value is never null.
            _httpClient.AddOrUpdateHeader("HardwareId", _appInfo.GetDeviceId() ?? "");
            _httpClient.AddOrUpdateHeader("Accept-Language", _globalState.SelectedLanguageCode);
        }

        /// <summary>
        /// Device id and shift id come from global state rather than parameters; the cashcount type
        /// enum is written into the query by its name.
        /// </summary>
        public async Task<PosTicketBalanceReport> GetCashcount(CashcountType cashcountType, int userId)
        {
            var httpClient = await GetHttpClient();
            return await httpClient.GetAsync<PosTicketBalanceReport>($"cashcount?userId={userId}&deviceId={_globalState.DeviceId}&deviceShiftId={_globalState.ShiftId}&cashcountType={cashcountType}", true);
        }
    }
}
