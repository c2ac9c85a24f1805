/*
 * Wraps the back-office HTTP API that the point-of-sale device uses for activation, sync import
 * and export, parked orders, refunds, tickets, customers, loyalty, stock, statistics and
 * certificate downloads. Most endpoint methods get a cached HttpManager from the parameterless
 * GetHttpClient. That method builds the client lazily from IGlobalState.WebUrl, rewrites token,
 * device, shift, user and location headers on every call, and schedules a logout when the local
 * record of the logged-in user is disabled. The public wrappers ending in Async, and the import,
 * export and activation methods, route their calls through ExecuteRequest, which turns exceptions
 * into an ApiResult carrying an error message and a fallback value. A second, static client keyed
 * by base URL serves the liveness check and the screen and sale exchange with caller-given
 * addresses, without the authentication headers.
 */
using Alvono.Base.ApiComunication;
using Alvono.Base.Base.ApiComunication;
using Alvono.Base.Base.Enums;
using Alvono.Base.Base.Extensions;
using Alvono.Base.Models;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Forms.Services;
using System.Runtime.CompilerServices;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.Repositories;
using Lantetec.Domain.ViewModels;
using QuabeZo.Shared.Models;
using QuabeZo.Shared.Models.Loyalty;
using QuabeZo.Shared.Models.Orders;

namespace Lantetec.Domain.Services.BosApi;

/// <summary>
/// Disposable because it creates and holds the HttpManager instances it sends requests through.
/// </summary>
public class BosApiService : IDisposable
{
    /// <summary>
    /// Supplies the base URL, the API token and every per-request header value; it is read afresh
    /// on each GetHttpClient call, so headers follow the current shift, user and location.
    /// </summary>
    private IGlobalState _globalState;
    private readonly IAppInfo _appInfo;
    private readonly IUserRepository _userRepository;
    private readonly ILogService _logService;
    private readonly IMainThreadService _mainThreadService;
    private readonly INavigationService _navigationService;
    private readonly NetworkService _networkService;
    /// <summary>
    /// Attached to the authenticated client again on every GetHttpClient call through
    /// SetInterceptor.
    /// </summary>
    private readonly HttpManagerInterceptor _httpMagerInterceptor;
    /// <summary>
    /// Authenticated client, created lazily by InitializeHttpClient; setting it to null, as
    /// Activate and UploadStream do, makes the next GetHttpClient build a new one from the current
    /// WebUrl.
    /// </summary>
    private HttpManager _httpClient;
    /// <summary>
    /// Static, so one unauthenticated client is shared by all instances; GetHttpClient(string)
    /// replaces it when a different base URL is requested.
    /// </summary>
    private static HttpManager _simpleHttpClient;

    /// <summary>
    /// Only stores dependencies; no HTTP client exists until the first request builds one.
    /// </summary>
    public BosApiService(IGlobalState globalState,
                         IAppInfo appInfo,
                         IUserRepository userRepository,
                         ILogService logService,
                         IMainThreadService mainThreadService,
                         INavigationService navigationService,
                         NetworkService networkService,
                         HttpManagerInterceptor httpMagerInterceptor)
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
    /// Disposes both clients; any exception from disposal is logged instead of propagating out of
    /// Dispose.
    /// </summary>
    public void Dispose()
    {
        try
        {
            _httpClient?.Dispose();
            _httpClient = null;

            _simpleHttpClient?.Dispose();
        }
        catch (Exception e)
        {
            _logService.Exception(this, e);
        }
    }

    /// <summary>
    /// IsAlive goes through the static client built from WebUrl, so this check sends none of the
    /// token or device headers and does not consult the logged-in user.
    /// </summary>
    public async Task<bool> CheckConnectionAsync()
    {
        var apiResult = await ExecuteRequest(() => IsAlive());
        return apiResult.Success;
    }

    /// <summary>
    /// The ticket is serialized and posted to the store endpoint; the wrapped value is the
    /// response's own Success flag, while a thrown exception becomes the ApiResult error message.
    /// </summary>
    public async Task<ApiResult<bool>> Export(Sync.ExportRequest exportRequest)
    {
        return await ExecuteRequest(async () =>
        {
            var result = await StorePosTiket(exportRequest.PosTicket);
            return result.Success;
        });
    }

    /// <summary>
    /// Fetches one page of export records limited to the given types, starting at idFrom, and
    /// copies the total and remaining counts so the caller can decide whether to ask for another
    /// page.
    /// </summary>
    public async Task<ApiResult<Sync.ImportResultPaged>> ImportByTypePaged(List<FenritixExportRecordType> types, int pageSize, long idFrom)
    {
        return await ExecuteRequest(async () =>
        {
            var pagedResult = new Sync.ImportResultPaged();

            var nextPage = await GetUpdatesByTypePaged(types, pageSize, idFrom);
            pagedResult.TotalRecords = nextPage.TotalCount;
            pagedResult.RemainingRecords = nextPage.RemainingCount;
            pagedResult.Items = new List<Sync.ImportResultItem>();

            // Each export record maps one to one onto an import item, kept in the order the server
            // returned.
            foreach (var next in nextPage.Items)
            {
                Sync.ImportResultItem item = new Sync.ImportResultItem
                {
                    Id = next.Id,
                    BosRecordType = next.RecordType,
                    BosRecordKey = next.RecordKey,
                    BosRecordData = next.RecordData
                };

                pagedResult.Items.Add(item);
            }

            return pagedResult;
        });
    }

    /// <summary>
    /// Same mapping as ImportByTypePaged but across all record types, paging from the request's
    /// LastImportId in steps of BatchSize.
    /// </summary>
    public async Task<ApiResult<Sync.ImportResultPaged>> ImportPagedAsync(Sync.ImportRequest importRequest)
    {
        return await ExecuteRequest(async () =>
        {
            var pagedResult = new Sync.ImportResultPaged();

            var nextPage = await GetUpdatesPaged(importRequest.LastImportId, importRequest.BatchSize);
            pagedResult.TotalRecords = nextPage.TotalCount;
            pagedResult.RemainingRecords = nextPage.RemainingCount;
            pagedResult.Items = new List<Sync.ImportResultItem>();

            foreach (var next in nextPage.Items)
            {
                var item = new Sync.ImportResultItem
                {
                    Id = next.Id,
                    BosRecordType = next.RecordType,
                    BosRecordKey = next.RecordKey,
                    BosRecordData = next.RecordData
                };

                pagedResult.Items.Add(item);
            }

            return pagedResult;
        });
    }

    /// <summary>
    /// Unpaged variant: fetches every update after LastImportId in one call and leaves the total
    /// and remaining counts unset.
    /// </summary>
    public async Task<ApiResult<Sync.ImportResult>> ImportAsync(Sync.ImportRequest importRequest)
    {
        return await ExecuteRequest(async () =>
        {
            var importResult = new Sync.ImportResult();

            var next = await GetUpdates(importRequest.LastImportId);

            importResult.Items = new List<Sync.ImportResultItem>();

            foreach (var item in next)
            {
                var resultItem = new Sync.ImportResultItem
                {
                    Id = item.Id,
                    BosRecordType = item.RecordType,
                    BosRecordKey = item.RecordKey,
                    BosRecordData = item.RecordData
                };

                importResult.Items.Add(resultItem);
            }

            return importResult;
        });
    }

    /// <summary>
    /// Falls back to an empty list rather than null when the request fails, so callers can
    /// enumerate the value directly.
    /// </summary>
    public async Task<ApiResult<List<ParkedOrderDto>>> GetLocationParkedOverviewsAsync(int locationId)
    {
        return await ExecuteRequest(async () =>
        {
            var result = await GetParkedOrdersOverview(locationId);
            return result.ToList();
        }, new List<ParkedOrderDto>());
    }

    /// <summary>
    /// A failed request reports 0 as its value, alongside the error message.
    /// </summary>
    public async Task<ApiResult<int>> GetParkedOrdersCountAsync(int locationId)
    {
        return await ExecuteRequest(async () =>
        {
            var result = await GetParkedOrdersCount(locationId);
            return result;
        }, 0);
    }

    public async Task<ApiResult<OrderReservationResult>> ReserveOrderAsync(Guid transactionGuid)
    {
        return await ExecuteRequest(() => ReserveOrder(transactionGuid));
    }

    /// <summary>
    /// Each refund result carries its sale as a serialized string, which is deserialized into a
    /// Sale and paired with the result's Code; an empty list is the value on failure.
    /// </summary>
    public async Task<ApiResult<List<RefundSale>>> GetSalesForRefundAsync(string transactionIdentifier)
    {
        return await ExecuteRequest(async () =>
        {
            var result = await GetOrdersForRefund(transactionIdentifier);
            return result.Select(x => new RefundSale(x.Sale.Deserialize<Alvono.Base.SaleModel.Sale>(), x.Code)).ToList();
        }, new List<RefundSale>());
    }

    /// <summary>
    /// Posts the serialized sale and returns the raw bytes of the generated invoice.
    /// </summary>
    public async Task<ApiResult<byte[]>> DownloadInvoice(Alvono.Base.SaleModel.Sale sale)
    {
        return await ExecuteRequest(async () =>
        {
            var response = await GetHttpClient();
            return await response.PostAsyncWithByteArray("posinvoices/generate", sale.Serialize());
        });
    }

    /// <summary>
    /// Wraps the term in a CustomerSearch body, posts it, and maps each DTO into the sale model's
    /// Customer; the DTO's AllowedPayByInvoice feeds AllowPaymentOnAccount.
    /// </summary>
    public async Task<ApiResult<List<Alvono.Base.SaleModel.Customer>>> SearchCustomerAsync(string searchTerm)
    {
        return await ExecuteRequest(async () =>
        {
            var query = new CustomerSearch() { SearchTerm = searchTerm };
            var result = await SearchCustomer(query);

            return result.Select(s => new Alvono.Base.SaleModel.Customer()
            {
                Id = s.Id,
                Name = s.Name,
                Email = s.Email,
                Number = s.Number,
                BusinessId = s.BusinessId,
                Phone = s.Phone,
                TaxId = s.TaxId,
                VatRegistrationNumber = s.VatRegistrationNumber,
                Website = s.Website,
                PriceLineId = s.PriceLineId,
                AllowPaymentOnAccount = s.AllowedPayByInvoice,
                City = s.City,
                ContactPerson = s.ContactPerson,
                Country = s.Country,
                HouseNumber = s.HouseNumber,
                Remark = s.Remark,
                Streetname = s.Streetname,
                ZipCode = s.ZipCode
            }).ToList();
        }, new List<Alvono.Base.SaleModel.Customer>());
    }

    /// <summary>
    /// Delegates to GetCashcount, which adds the device and shift identifiers from global state.
    /// </summary>
    public async Task<ApiResult<PosTicketBalanceReport>> GetCashcountAsync(CashcountType cashcountType, int userId)
    {
        return await ExecuteRequest(() => GetCashcount(cashcountType, userId));
    }

    public async Task<ApiResult<string>> GetIdentityCertificateAsync()
    {
        return await ExecuteRequest(() => GetIdentityCertificate());
    }

    public async Task<ApiResult<string>> GetAuthorizationCertificateAsync()
    {
        return await ExecuteRequest(() => GetAuthorizationCertificate());
    }

    public async Task<ApiResult<string>> GetAuthorizationPasswordAsync()
    {
        return await ExecuteRequest(() => GetAuthorizationPassword());
    }

    public async Task<ApiResult<byte[]>> GetSecondScreenImageAsync(string storeId)
    {
        return await ExecuteRequest(() => GetSecondScreenImage(storeId));
    }

    public async Task<ApiResult<byte[]>> GetBocaTemplateAsync(string storeId)
    {
        return await ExecuteRequest(() => GetBocaTemplate(storeId));
    }

    /// <summary>
    /// Calls Activate, which first rebuilds the client, and copies the response into a
    /// RegisterDeviceResult. A null or empty ErrorMessage on the response is the success signal;
    /// otherwise only the error message is copied and every other field keeps its default.
    /// </summary>
    public async Task<ApiResult<Sync.RegisterDeviceResult>> ActivateAsync(Sync.RegisterDeviceRequest registerDeviceRequest)
    {
        return await ExecuteRequest(async () =>
        {
            var result = new Sync.RegisterDeviceResult();

            var deviceActivation = await Activate(registerDeviceRequest);
            if (string.IsNullOrEmpty(deviceActivation.ErrorMessage))
            {
                result.ApiToken = deviceActivation.ApiToken;
                result.CompanyId = deviceActivation.CompanyId;
                result.DefaultUserId = deviceActivation.DefaultUserId;
                result.CompanyName = deviceActivation.CompanyName;
                result.DeviceId = deviceActivation.DeviceId;
                result.DeviceName = deviceActivation.DeviceName;
                result.DeviceNumber = deviceActivation.DeviceNumber;
                result.SeqUrl = deviceActivation.SeqUrl;
                result.SeqApiKey = deviceActivation.SeqKey;
                result.LocationId = deviceActivation.LocationId;
                result.LocationName = deviceActivation.LocationName;
                result.LastShiftId = deviceActivation.LastShiftId;
                result.LastTicketNumber = deviceActivation.LastTicketNumber;
                result.TID = deviceActivation.TID;
                result.Guid = deviceActivation.Guid;
                result.FiscalizationType = deviceActivation.FiscalizationType;
                result.FiscalizationConfiguration = deviceActivation.FiscalizationConfiguration;
                result.EftProviderType = deviceActivation.EftProvider;
                result.ExternalUrl = deviceActivation.ExternalUrl;
                result.CountryISOCode = deviceActivation.CountryISOCode;
                result.CompanyBusinessId = deviceActivation.CompanyBusinessId;
                result.ExternalPrinterId = deviceActivation.ExternalPrinterId;
                result.CompanyBrand = deviceActivation.CompanyBrand;
                // Company settings arrive as plain numbers and are cast onto local enums here and
                // further down; a C# cast does not check that the number is a defined member.
                result.ReceiptPrintingMode = (ReceiptPrintingMode)deviceActivation.CompanySettings.ReceiptPrintingMode;
                result.SaleMode = (SaleModeEnum)deviceActivation.CompanySettings.SaleMode;
                result.AskRemarkOnHold = deviceActivation.CompanySettings.AskRemarkOnHold;
                result.AskMergeOnHold = deviceActivation.CompanySettings.AskMergeOnHold;
                result.AskPrintInvoice = deviceActivation.CompanySettings.AskPrintInvoice;
                result.PrintMerchantCopyMode = (EftReceiptMerchantCopyPrintModeEnum)deviceActivation.CompanySettings.PrintMerchantCopyMode;
                result.AskCustomerInfo = deviceActivation.CompanySettings.AskCustomerInfo;
                result.IsEnabled = deviceActivation.IsEnabled;
                result.AirportCode = deviceActivation.CompanySettings.AirportCode;
                result.PriceLineEu = deviceActivation.CompanySettings.PriceLineEu;
                result.PriceLineNeu = deviceActivation.CompanySettings.PriceLineNeu;
                result.GroupSaleLines = deviceActivation.CompanySettings.GroupSaleLines;
                result.SecondScreenImageStoreItemId = deviceActivation.CompanySettings.SecondScreenImageStoreItemId;
                result.SecondScreenImageFileName = deviceActivation.CompanySettings.SecondScreenImageFileName;
                result.UseVat = deviceActivation.CompanySettings.UseVat;
                result.AllowedDifference = deviceActivation.CompanySettings.AllowedDifference;
                result.CashcountMode = (CashcountModeEnum)deviceActivation.CompanySettings.CashcountMode;
                result.TagMenuRestrictTagAssociation = deviceActivation.CompanySettings.TagMenuRestrictTagAssociation;
                result.KitchenPolicy = (KitchenPolicyEnum)deviceActivation.CompanySettings.KitchenPolicy;
                result.MobileDbPassword = deviceActivation.MobileDbPassword;
                // Success is set only on this branch, so a response carrying an error message
                // leaves it at its default.
                result.Success = true;
                // A null provider list and an empty one both become an empty list, so consumers
                // never see null here.
                result.EftProviders = deviceActivation.EftProviders != null && deviceActivation.EftProviders.Count > 0
                    ? deviceActivation.EftProviders.Select(x => new Domain.Models.DeviceEftProvider() { Configuration = x.Configuration, Name = x.Name, Id = x.Id, ProviderType = x.ProviderType }).ToList()
                    : new List<Domain.Models.DeviceEftProvider>();
                result.PrintKitchenRemarkArea = deviceActivation.CompanySettings.PrintKitchenRemarkArea;
                // A count of zero or below still yields one kitchen receipt: for example 0 becomes
                // 1, while 3 stays 3.
                result.KitchenReceiptCount = deviceActivation.CompanySettings.KitchenReceiptCount > 0 ? deviceActivation.CompanySettings.KitchenReceiptCount : 1;
                result.ReceiptBarcodeMode = (ReceiptBarcodeEnum)deviceActivation.CompanySettings.ReceiptBarcodeMode;
                result.BocaTemplateFileStoreItemId = deviceActivation.CompanySettings.BocaTemplateFileStoreItemId;
                result.BocaTemplateFileName = deviceActivation.CompanySettings.BocaTemplateFileName;
                result.LastOrderNumber = deviceActivation.LastOrderNumber;
                result.OrderNumberPrintingPolicy = deviceActivation.CompanySettings.OrderNumberPrintingPolicy;
                result.UseLocalParking = deviceActivation.CompanySettings.UseLocalParking;
                result.RunInWindow = deviceActivation.RunInWindow;
                result.ShowCursor = deviceActivation.ShowCursor;
                result.AskDiscountRemark = (AskDiscountRemarkEnum)deviceActivation.CompanySettings.AskDiscountRemark;
                result.AskDepositRemark = (AskDepositRemarkEnum)deviceActivation.CompanySettings.AskDepositRemark;
                result.BocaTemplates = deviceActivation.CompanySettings.BocaTemplates;
                result.FreeTextGuid = deviceActivation.FreeTextGuid;
                result.FreeText1 = deviceActivation.FreeText1;
                result.FreeText2 = deviceActivation.FreeText2;
                result.FreeText3 = deviceActivation.FreeText3;
                result.FreeText4 = deviceActivation.FreeText4;
                result.FreeText5 = deviceActivation.FreeText5;
                result.FreeText6 = deviceActivation.FreeText6;
                result.FreeText7 = deviceActivation.FreeText7;
                result.FreeText8 = deviceActivation.FreeText8;
                result.FreeText9 = deviceActivation.FreeText9;
                result.FreeText10 = deviceActivation.FreeText10;
                result.PiggyConfiguration = deviceActivation.PiggyConfiguration;
                result.NumericInputFormat = deviceActivation.CompanySettings.NumericInputFormat;
                result.InvoicePrintingPos = deviceActivation.InvoicePrintingPos;
                result.CustomerDisplayIdleImages = deviceActivation.CompanySettings.CustomerDisplayIdleImages;
                result.CustomerDisplaySaleImages = deviceActivation.CompanySettings.CustomerDisplaySaleImages;
                result.CustomerDisplayImageChangeInterval = deviceActivation.CompanySettings.CustomerDisplayImageChangeInterval;
                result.EmailingEnabled = deviceActivation.EmailingEnabled;
                // When the settings give no distribution policy, the result defaults to NotUsed.
                result.KitchenDistributionPolicy = deviceActivation.CompanySettings?.KitchenDistributionPolicy ?? KitchenDistributionPolicy.NotUsed;
            }
            else
            {
                result.ErrorMessage = deviceActivation.ErrorMessage;
            }

            return result;
        });
    }

    /// <summary>
    /// These mobile endpoints return plain strings read through GetStringAsync.
    /// </summary>
    public async Task<string> GetVersion()
    {
        var response = await GetHttpClient();
        return await response.GetStringAsync("mobile/getversion");
    }

    public async Task<string> GetIdentityCertificate()
    {
        var response = await GetHttpClient();
        return await response.GetStringAsync("mobile/getIdentityCertificate");
    }

    public async Task<string> GetAuthorizationCertificate()
    {
        var response = await GetHttpClient();
        return await response.GetStringAsync("mobile/getAuthorizationCertificate");
    }

    public async Task<string> GetAuthorizationPassword()
    {
        var response = await GetHttpClient();
        return await response.GetStringAsync("mobile/getAuthorizationPassword");
    }

    /// <summary>
    /// Posts the whole database file as a byte array in a single request body; UploadStream streams
    /// its content instead.
    /// </summary>
    public async Task SaveMobileDatabase(byte[] dbFile)
    {
        var response = await GetHttpClient();
        await response.PostAsync("mobile/saveMobileDatabase", dbFile);
    }

    /// <summary>
    /// Opens the file read-only and keeps it open until the upload completes; the path given here
    /// is also sent as the file name.
    /// </summary>
    public async Task UploadFile(string filename, CancellationToken token)
    {
        using (FileStream fs = File.OpenRead(filename))
        {
            await UploadStream(fs, filename, token);
        }
    }

    /// <summary>
    /// Streams content to the upload endpoint with a 20-minute timeout, on a client instance
    /// created just for this upload.
    /// </summary>
    public async Task UploadStream(Stream file, string fileName, CancellationToken token)
    {
        // HttpClient rejects a Timeout change once it has sent a request, so the cached client is
        // dropped and GetHttpClient builds a fresh one whose timeout can still be set.
        _httpClient = null;
        var httpClient = await GetHttpClient();
        httpClient.Timeout = TimeSpan.FromMinutes(20); // Uploading a large file can take a long time

        _logService.Information<BosApiService>("Uploading stream");

        // StreamContent reads the caller's stream while the request is sent, so the stream must
        // stay open until SendAsync completes; UploadFile's using block keeps it open.
        var streamContent = new StreamContent(file);
        var request = new HttpRequestMessage(HttpMethod.Post,
            _httpClient.NormalizeResource($"mobile/uploadMobileDatabase?fileName={fileName}"))
        {
            Content = streamContent
        };

        using (HttpResponseMessage response = await httpClient.SendAsync(request, token))
        {
            // The body is read and logged before the status is checked, so the server's reply text
            // reaches the log even when the status is an error.
            var jsonContent = await response.Content.ReadAsStringAsync();

            _logService.Information<BosApiService>($"Uploading stream finished with status code: {response.StatusCode}, response content: {jsonContent}");

            // Throws HttpRequestException for a non-success status.
            response.EnsureSuccessStatusCode();

            // Clearing the client again means the next request builds a new one with the default
            // timeout instead of reusing the 20-minute one.
            _httpClient = null;
        }
    }

    public async Task<bool> DisableDevice(int deviceId)
    {
        var response = await GetHttpClient();
        return await response.GetAsync<bool>($"mobile/disableDevice?deviceId={deviceId}");
    }

    /// <summary>
    /// Builds the order query step by step, appending each optional filter only when it is present.
    /// </summary>
    public async Task<PagedList<PosOrder>> GetOrders(int page, int pageSize, int? customerId, IEnumerable<OrderState> orderStates, DateTime? dateTime, string orderNumber)
    {
        // For example page 2 with size 20 starts as PosOrders?page=2&pageSize=20 before any filter
        // is added.
        var url = $"PosOrders?page={page}&pageSize={pageSize}";

        if (customerId.HasValue)
        {
            url += $"&customerId={customerId.Value}";
        }

        // A null or empty state collection adds nothing. Each state is sent by its numeric value
        // under a repeated key, e.g. states with values 1 and 3 add &orderStates=1&orderStates=3.
        if (orderStates?.Any() ?? false)
        {
            url += string.Join("", orderStates.Select(x => $"&orderStates={(int)x}"));
        }

        if (dateTime.HasValue)
        {
            // The range covers the whole local calendar day of dateTime: a value at 15:30 becomes
            // that day's midnight and the next day's midnight, each converted to UTC, written in
            // round-trip format and escaped for the query.
            url += $"&fromUtc={Uri.EscapeDataString(dateTime.Value.Date.ToUniversalTime().ToString("o"))}&toUtc={Uri.EscapeDataString(dateTime.Value.Date.AddHours(24).ToUniversalTime().ToString("o"))}";
        }

        // A null or empty order number adds no filter.
        if (!string.IsNullOrEmpty(orderNumber))
        {
            url += $"&orderNumber={orderNumber}";
        }

        var response = await GetHttpClient();
        return await response.GetAsync<PagedList<PosOrder>>(url);
    }

    public async Task<PosOrderDetail> GetOrder(Guid guid)
    {
        var response = await GetHttpClient();
        return await response.GetAsync<PosOrderDetail>($"PosOrders/{guid}/detail");
    }

    /// <summary>
    /// Parked orders come back as serialized strings; Select is deferred, so each one is
    /// deserialized only when the returned sequence is enumerated.
    /// </summary>
    public async Task<IEnumerable<Alvono.Base.SaleModel.Sale>> GetParkedOrders(int locationId)
    {
        var response = await GetHttpClient();
        var result = await response.GetAsync<IEnumerable<string>>($"PosOrders/parked?locationId={locationId}");
        return result.Select(s => s.Deserialize<Alvono.Base.SaleModel.Sale>());
    }

    public async Task<IEnumerable<ParkedOrderDto>> GetParkedOrdersOverview(int locationId)
    {
        var response = await GetHttpClient();
        var result = await response.GetAsync<IEnumerable<ParkedOrderDto>>($"PosOrders/parked2?locationId={locationId}");
        return result;
    }

    public async Task<int> GetParkedOrdersCount(int locationId)
    {
        var response = await GetHttpClient();
        var result = await response.GetAsync<int>($"PosOrders/count?locationId={locationId}");
        return result;
    }

    public async Task<IEnumerable<RefundResult>> GetOrdersForRefund(string transactionIdentifier)
    {
        var response = await GetHttpClient();
        return await response.GetAsync<IEnumerable<RefundResult>>($"PosOrders/{transactionIdentifier}/refund2");
    }

    /// <summary>
    /// The restore endpoint returns the sale as a serialized string, which is deserialized into a
    /// Sale here.
    /// </summary>
    public async Task<Alvono.Base.SaleModel.Sale> RestoreOrder(Guid guid)
    {
        var response = await GetHttpClient();
        var result = await response.GetAsync<string>($"PosOrders/{guid}/restore");
        return result.Deserialize<Alvono.Base.SaleModel.Sale>();
    }

    public async Task<OrderReservationResult> ReserveOrder(Guid guid)
    {
        var response = await GetHttpClient();
        var result = await response.PostAsync<OrderReservationResult>($"PosOrders/{guid}/reserve", true, true);
        return result;
    }

    /// <summary>
    /// Never throws: any failure, including a failed PUT, is logged with the line and target state
    /// and reported as false.
    /// </summary>
    public async Task<bool> UpdateKitchenState(Guid guid, Guid lineGuid, Alvono.Base.Base.Enums.PosTicketOrderKitchenState state)
    {
        try
        {
            var dto = new QuabeZo.Shared.Models.Orders.UpdateKitchenState
            {
                SaleGuid = guid,
                SaleLineGuid = lineGuid,
                KitchenState = state
            };
            await (await GetHttpClient()).PutAsync($"/PosOrders/{guid}/orderlines/{lineGuid}/editKitchenState", dto, true);
            return true;
        }
        catch (Exception e)
        {
            _logService.Exception<BosApiService>(e, false, message: $"Failed to update kitchenState for orderLine {lineGuid} to state {state} ");
            return false;
        }
    }

    /// <summary>
    /// Disposes and clears the cached client first, so activation runs on a client built from the
    /// current WebUrl with freshly written headers. Query is appended directly after Code, so any
    /// separator it needs has to be part of Query.
    /// </summary>
    public async Task<DeviceActivationResponseDto> Activate(Lantetec.Domain.Sync.RegisterDeviceRequest request, Alvono.Base.Base.Enums.DeviceTypeEnum deviceTypeEnum = Alvono.Base.Base.Enums.DeviceTypeEnum.Mobile)
    {
        _httpClient?.Dispose();
        _httpClient = null;
        var response = await GetHttpClient();
        var result = await response.GetAsync<DeviceActivationResponseDto>($"DeviceActivations/activate/{request.Code}{request.Query}");
        return result;
    }

    /// <summary>
    /// Returns every export record after idFrom in a single response.
    /// </summary>
    public async Task<List<FenritixExport>> GetUpdates(long idFrom)
    {
        var response = await GetHttpClient();
        var result = await response.GetAsync<List<FenritixExport>>($"fenritixexports/GetUpdates?idFrom={idFrom}");
        return result;
    }

    public async Task<FenritixExportPaged> GetUpdatesPaged(long idFrom, int pageSize)
    {
        var response = await GetHttpClient();
        var result = await response.GetAsync<FenritixExportPaged>($"fenritixexports/GetUpdatesPaged?idFrom={idFrom}&pageSize={pageSize}");
        return result;
    }

    /// <summary>
    /// Each type is sent by its numeric value as a repeated types parameter; an empty list sends no
    /// type parameter at all.
    /// </summary>
    public async Task<FenritixExportPaged> GetUpdatesByTypePaged(List<FenritixExportRecordType> types, int pageSize, long idFrom)
    {
        var response = await GetHttpClient();
        var result = await response.GetAsync<FenritixExportPaged>($"fenritixexports/GetUpdatesByTypes?idFrom={idFrom}&pageSize={pageSize}{string.Join("", types.Select(x => $"&types={(int)x}"))}");
        return result;
    }

    /// <summary>
    /// The ticket is serialized to a string, and that string is the posted body.
    /// </summary>
    public async Task<StorePosTicketResponseDto> StorePosTiket(Alvono.Base.PosTicket.Base.PosTicket posTicket)
    {
        var response = await GetHttpClient();
        return await response.PostAsync<string, StorePosTicketResponseDto>("PosTicket/store2", posTicket.Serialize(), true, true);
    }

    public async Task<List<Alvono.Base.PosTicket.Base.PosTicket>> GetPosTicketsOfCustomer(string customerReference)
    {
        var response = await GetHttpClient();
        return await response.GetAsync<List<Alvono.Base.PosTicket.Base.PosTicket>>($"PosTicket/GetPosTicketsOfCustomer?customerReference={customerReference}");
    }

    public async Task<List<Alvono.Base.PosTicket.Base.PosTicket>> GetPosTicketsOfLocation(int locationId)
    {
        var response = await GetHttpClient();
        return await response.GetAsync<List<Alvono.Base.PosTicket.Base.PosTicket>>($"PosTicket/GetPosTicketsOfLocation?locationId={locationId}");
    }

    public async Task<List<Alvono.Base.PosTicket.Base.PosTicket>> GetPosTicketsForRefund(string transactionIdentifier)
    {
        var response = await GetHttpClient();
        return await response.GetAsync<List<Alvono.Base.PosTicket.Base.PosTicket>>($"PosTicket/GetPosTicketsForRefund?transactionIdentifier={transactionIdentifier}");
    }

    /// <summary>
    /// Posts to the same release endpoint as ReleasePosTicketRestoreLock.
    /// </summary>
    public async Task<bool> ReleasePosTicket(PosTicketReservation reservation)
    {
        var response = await GetHttpClient();
        return await response.PostAsync<PosTicketReservation, bool>($"PosTicket/ReleasePosTicketRestoreLock", reservation, true, true);
    }

    /// <summary>
    /// Reserves several tickets in one request and gets back a single status for the whole batch.
    /// </summary>
    public async Task<PosTicketReservationEnum> ReservePosTicketsForRestore(List<PosTicketReservation> reservations)
    {
        var response = await GetHttpClient();
        return await response.PostAsync<List<PosTicketReservation>, PosTicketReservationEnum>($"PosTicket/ReservePosTicketsForRestore", reservations, true, true);
    }

    public async Task<bool> ReleasePosTicketRestoreLock(PosTicketReservation reservation)
    {
        var response = await GetHttpClient();
        return await response.PostAsync<PosTicketReservation, bool>($"PosTicket/ReleasePosTicketRestoreLock", reservation, true, true);
    }

    /// <summary>
    /// The filter travels as a POST body rather than as query parameters.
    /// </summary>
    public async Task<PagedList<JournalPosTicket>> GetPosTickets(Filter filter)
    {
        var response = await GetHttpClient();
        return await response.PostAsync<Filter, PagedList<JournalPosTicket>>($"PosTicket/GetPosTickets", filter, true, true);
    }

    /// <summary>
    /// Single-ticket restore and refund reservations use the numbered endpoints and return a
    /// TransactionReservationResult.
    /// </summary>
    public async Task<TransactionReservationResult> ReservePosTicketForRestore(PosTicketReservation reservation)
    {
        var response = await GetHttpClient();
        return await response.PostAsync<PosTicketReservation, TransactionReservationResult>($"PosTicket/ReservePosTicketForRestore2", reservation, true, true);
    }

    public async Task<TransactionReservationResult> ReservePosTicketForRefund(PosTicketReservation reservation)
    {
        var response = await GetHttpClient();
        return await response.PostAsync<PosTicketReservation, TransactionReservationResult>($"PosTicket/ReservePosTicketForRefund2", reservation, true, true);
    }

    /// <summary>
    /// The loyalty methods use the cached client directly instead of calling GetHttpClient, so a
    /// client must already exist from an earlier call, and they send whatever headers that call
    /// last set.
    /// </summary>
    public Task<PosLoyaltyCardInfoDto> GetLoyaltyCardInfo(string barcode)
    {
        return _httpClient.GetAsync<PosLoyaltyCardInfoDto>($"posloyalty/{barcode}/cardInfo");
    }

    /// <summary>
    /// Returns the response together with its status information instead of only the deserialized
    /// body.
    /// </summary>
    public Task<ResponseInfo<PosLoyaltyCardInfoDto>> GetLoyaltyCardInfo2(string barcode)
    {
        return _httpClient.GetWithResponseInfoAsync<PosLoyaltyCardInfoDto>($"posloyalty/{barcode}/cardInfo2");
    }

    public Task ActivateLoyaltyCard(string barcode, ActivateCardDto activateCardDto)
    {
        return _httpClient.PutAsync($"posloyalty/{barcode}/activate", activateCardDto);
    }

    public Task RedeemPointsAsync(string barcode, LoyaltyRedeemPointsDto loyaltyRedeemPointsDto)
    {
        return _httpClient.PutAsync($"posloyalty/{barcode}/redeem", loyaltyRedeemPointsDto);
    }

    public Task<ResponseInfo> PurchaseAsync(LoyaltyCardPurchaseDto loyaltyCardPurchaseDto)
    {
        return _httpClient.PostAsyncWithResponseInfo($"posloyalty/purchase", loyaltyCardPurchaseDto);
    }

    /// <summary>
    /// Raw search call; SearchCustomerAsync maps its results into sale-model customers.
    /// </summary>
    public async Task<List<CustomerDto>> SearchCustomer(CustomerSearch query)
    {
        var response = await GetHttpClient();
        return await response.PostAsync<CustomerSearch, List<CustomerDto>>("customers/search", query, true, true);
    }

    public async Task<List<CustomerSale>> GetCustomerSales(int customerId, int page, int pageSize)
    {
        var response = await GetHttpClient();
        return await response.GetAsync<List<CustomerSale>>($"customers/{customerId}/sales?page={page}&pageSize={pageSize}");
    }

    public async Task<Dictionary<string, decimal>> GetTopSellingProducts()
    {
        var response = await GetHttpClient();
        return await response.GetAsync<Dictionary<string, decimal>>($"mobilestatistics/topsellingproducts");
    }

    public async Task<Dictionary<DateTime, decimal>> GetSalesStatistics()
    {
        var response = await GetHttpClient();
        return await response.GetAsync<Dictionary<DateTime, decimal>>($"mobilestatistics/sale");
    }

    /// <summary>
    /// Uses the static base-URL client rather than the authenticated one, so no token headers are
    /// sent.
    /// </summary>
    public async Task<bool> IsAlive()
    {
        return await GetHttpClient(_globalState.WebUrl).GetAsync<bool>("service/isalive");
    }

    /// <summary>
    /// These four calls go to whatever URL the caller passes, on the shared static client;
    /// alternating between two URLs disposes and rebuilds that client on each switch.
    /// </summary>
    public Task<string> GetScreen(string url)
    {
        return GetHttpClient(url).GetStringAsync("screen/get");
    }

    public Task<string> PostScreen(string url, string pageName)
    {
        return GetHttpClient(url).PostAsync<string>("screen/post", pageName);
    }

    public Task<string> GetSale(string url)
    {
        return GetHttpClient(url).GetStringAsync("sale/get");
    }

    public Task<string> PostSale(string url, string jsonSale)
    {
        return GetHttpClient(url).PostAsync<string>("sale/post", jsonSale);
    }

    /// <summary>
    /// Item ids become repeated query parameters, e.g. location 2 with items 5 and 9 gives
    /// locationId=2&amp;itemIds=5&amp;itemIds=9; an empty id list sends only the location.
    /// </summary>
    public async Task<List<ItemStockDto>> GetItemStockInfoAsync(int locationId, IEnumerable<long> itemIds)
    {
        var httpClient = await GetHttpClient();

        var url = $"ItemStock/GetItemStockForLocation?locationId={locationId}{string.Join("", itemIds.Select(x => $"&itemIds={x}"))}";
        return await httpClient.GetAsync<List<ItemStockDto>>(url);
    }

    public async Task<List<ItemLocationStockDto>> GetItemStockLocationInfoAsync(long itemId)
    {
        var httpClient = await GetHttpClient();
        var url = $"ItemStock/GetItemStock?itemId={itemId}";

        return await httpClient.GetAsync<List<ItemLocationStockDto>>(url);
    }

    public async Task<byte[]> GetSecondScreenImage(string storeItemId)
    {
        var response = await GetHttpClient();
        var result = await response.GetAsync<byte[]>("mobile/GetSecondScreenImage?storeId=" + storeItemId);

        return result;
    }

    public async Task<byte[]> GetBocaTemplate(string storeItemId)
    {
        var response = await GetHttpClient();
        var result = await response.GetAsync<byte[]>("mobile/getBocaTemplate?storeId=" + storeItemId);

        return result;
    }

    /// <summary>
    /// Device and shift come from global state; the enum is interpolated with its default
    /// formatting, which for a defined member is its name.
    /// </summary>
    public async Task<PosTicketBalanceReport> GetCashcount(CashcountType cashcountType, int userId)
    {
        var response = await GetHttpClient();
        var result = await response.GetAsync<PosTicketBalanceReport>($"cashcount?userId={userId}&deviceId={_globalState.DeviceId}&deviceShiftId={_globalState.ShiftId}&cashcountType={cashcountType}");
        return result;
    }

    /// <summary>
    /// Returns the static client for the given base URL, creating it on first use; when the
    /// requested URL differs from the absolute form of its current base address, the old client is
    /// disposed and a new one is built.
    /// </summary>
    private HttpManager GetHttpClient(string url, int? timeoutInSeconds = null)
    {
        if (_simpleHttpClient == null)
        {
            _simpleHttpClient = new HttpManager(new HttpClient(new HttpClientHandlerCustomValidation())
            {
                BaseAddress = new Uri(url)
            });
        }
        else if (_simpleHttpClient.BaseAddress.AbsoluteUri != url)
        {
            _simpleHttpClient.Dispose();

            _simpleHttpClient = new HttpManager(new HttpClient(new HttpClientHandlerCustomValidation())
            {
                BaseAddress = new Uri(url)
            });
        }

        return _simpleHttpClient;
    }

    /// <summary>
    /// Order matters here: InitializeHttpClient must create the client before SetupHeadersAsync
    /// writes to it, and both run before the disabled-user check, so the client exists even when
    /// null is returned.
    /// </summary>
    private async Task<HttpManager> GetHttpClient(int? timeoutInSeconds = null)
    {
        InitializeHttpClient(_globalState);
        await SetupHeadersAsync(_globalState);

        // The logged-in user is looked up in the local repository; if that record is disabled,
        // logout is scheduled and null is returned instead of a client.
        if (_globalState.LoggedUser != null)
        {
            var logUser = _userRepository.Get(_globalState.LoggedUser.Id);
            if (logUser != null && logUser.IsDisabled)
            {
                // Navigation is queued on the main thread, and this method returns without waiting
                // for the logout to finish.
                await _mainThreadService.BeginInvokeOnMainThreadAsync(async () =>
                {
                    await _navigationService.NavigateAsync<HomeViewModel>(x => x.LogoutAfterInit = true);
                });

                return null;
            }
        }

        // The interceptor is attached again on every call, whether or not the client was just
        // created.
        _httpClient.SetInterceptor(_httpMagerInterceptor);

        // These headers are written on every call because the state values behind them change
        // during a session.
        _httpClient.AddOrUpdateHeader("Accept-Language", _globalState.SelectedLanguageCode);
        _httpClient.AddOrUpdateHeader("CurrentScreen", _globalState.CurrentScreen);
        _httpClient.AddOrUpdateHeader("LastTicketNumber", _globalState.LastTicketNumber.ToString());
        _httpClient.AddOrUpdateHeader("ShiftId", _globalState.ShiftId.ToString());
        _httpClient.AddOrUpdateHeader("LastSyncId", _globalState.LastSyncId.ToString());
        // A missing last sync date is sent as an empty header rather than left out.
        _httpClient.AddOrUpdateHeader("LastSyncDate", _globalState.LastSyncDate?.ToUniversalTime().ToString("o") ?? string.Empty);

        // Coordinates are written only when present; when a coordinate is absent, this call does
        // not touch that header.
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

        if (_globalState.ShiftStart.HasValue)
        {
            _httpClient.AddOrUpdateHeader("ShiftStart", _globalState.ShiftStart.Value.ToUniversalTime().ToString("o"));
        }

        // With nobody logged in, UserId is still written, as an empty string.
        if (_globalState.LoggedUser != null)
        {
            _httpClient.AddOrUpdateHeader("UserId", _globalState.LoggedUser.Id.ToString());
        }
        else
        {
            _httpClient.AddOrUpdateHeader("UserId", string.Empty);
        }

        // A timeout set here stays on the cached client for later calls as well.
        if (timeoutInSeconds != null)
            _httpClient.Timeout = new TimeSpan(0, 0, timeoutInSeconds.Value);

        return _httpClient;
    }

    /// <summary>
    /// Creates the client only when none is cached, so a WebUrl change has no effect until the
    /// cached client is cleared, as Activate and UploadStream do.
    /// </summary>
    public void InitializeHttpClient(IGlobalState globalState)
    {
        if (_httpClient == null)
        {
            var client = new HttpClient(new HttpClientHandlerCustomValidation())
            {
                BaseAddress = new Uri(globalState.WebUrl)
            };

            _httpClient = new HttpManager(client);

            // The local IP is attached once, as a default header at creation time, and only when
            // one was found.
            var address = _networkService.GetLocalIP();
            _logService.Information(this, $"Retrieved IP {address}");

            if (address != null)
                _httpClient.DefaultRequestHeaders.Add("IpAddress", address);
        }
    }

    /// <summary>
    /// Needs an existing client, so InitializeHttpClient has to run first. Writes the identity
    /// headers: company, device, app version and build joined by a hyphen, hardware id (empty when
    /// unknown) and language.
    /// </summary>
    public async Task SetupHeadersAsync(IGlobalState globalState)
    {
        // The token is fetched from global state on every call, so a renewed token is used on the
        // next request.
        _httpClient.AddOrUpdateHeader("ApiToken", await globalState.GetApiToken());
        _httpClient.AddOrUpdateHeader("CompanyId", globalState.CompanyId.ToString());
        _httpClient.AddOrUpdateHeader("DeviceId", globalState.DeviceId.ToString());
        _httpClient.AddOrUpdateHeader("Version", $"{_appInfo.GetVersion()}-{_appInfo.GetBuild()}");
        _httpClient.AddOrUpdateHeader("HardwareId", _appInfo.GetDeviceId() ?? "");
        _httpClient.AddOrUpdateHeader("Accept-Language", _globalState.SelectedLanguageCode);
    }

    /// <summary>
    /// Runs one API call and packages the outcome. The result starts with defaultValue, so after an
    /// exception Value keeps that fallback while ErrorMessage takes the exception's message, and
    /// the full message chain is logged as a warning under the calling member's name. Exceptions
    /// are never rethrown.
    /// </summary>
    private async Task<ApiResult<T>> ExecuteRequest<T>(Func<Task<T>> execute, T defaultValue = default, [CallerMemberName] string memberName = "")
    {
        var result = new ApiResult<T>(defaultValue);

        try
        {
            result.Value = await execute();
        }
        catch (Exception e)
        {
            result.ErrorMessage = e.Message;
            _logService.Warning<BosApiService>(e.GetAllMessages(), memberName: memberName);
        }
        return result;
    }
}
