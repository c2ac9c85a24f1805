/*
 * Connects the device's sync layer to the back office through the injected BosApiService, turning
 * remote calls into result objects that carry Success, ErrorMessage and Exception. Most public
 * methods pass a delegate to Try<TResult>, which creates an empty result, lets the delegate fill
 * it and turns any exception into a failed result. The ticket, sale and overview readers share the
 * TryGet helpers, which copy the fetched data into the result. Import, ImportPaged and Activate
 * copy remote DTOs field by field into local result types. The release, reservation, certificate
 * and file calls skip Try, so their failures reach the caller directly.
 */
namespace Lantetec.Domain.Sync
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Alvono.Base.Base.Enums;
    using Alvono.Base.Common.Enums;
    using Alvono.Base.Models;
    using Alvono.Base.PosTicket;
    using Alvono.Base.PosTicket.Base;
    using Alvono.Forms.Interfaces;
    using Alvono.SaleModel;
    using Interfaces;
    using Models;
    using Models.Sync;
    using Services;
    using QuabeZo.Shared.Models;
    using System;
    using System.Linq;
    using QuabeZo.Shared.Models.Orders;
    using Extensions;
    using Alvono.Base.Enum;
    using Device = Domain.Data.Device;
    using Floor = Domain.Data.Floor;
    using Items = Domain.Data.Partial;
    using Location = Domain.Data.Location;
    using User = Domain.Data.User;

    public class SyncWebApi : ISyncWebApi
    {
        private readonly IGlobalState _globalState;
        /// <summary>
        /// Try reads this through a null-conditional call, but CheckConnection and the certificate
        /// getters call it directly, so those catch blocks need a non-null log service.
        /// </summary>
        private readonly ILogService _logService;
        /// <summary>
        /// Every remote call in this class goes through this service, and the class keeps no state
        /// of its own between calls.
        /// </summary>
        private readonly BosApiService _bosApiService;

        public SyncWebApi(IGlobalState globalState, ILogService logService, BosApiService bosApiService)
        {
            _globalState = globalState;
            _logService = logService;
            _bosApiService = bosApiService;
        }

        /// <summary>
        /// Success mirrors the DTO's flag; when the store reports failure without throwing,
        /// ErrorMessage stays unset, and only a thrown exception fills it through Try.
        /// </summary>
        public async Task<IExportResult> Export(IExportRequest exportRequest)
        {
            return await Try<ExportResult>(async (result) =>
            {
                var dto = await _bosApiService.Store(exportRequest.PosTicket);
                result.Success = dto.Success;
            });
        }

        /// <summary>
        /// Returned tickets have TransactionDate and Created converted to local time by
        /// TryGetPosTickets.
        /// </summary>
        public async Task<IGetPosTicketsResult> GetPosTicketsOfCustomer(string customerReference)
        {
            return await TryGetPosTickets(async () =>
            {
                var posTicketsOfCustomer = await _bosApiService.GetPosTicketsOfCustomer(customerReference);
                return posTicketsOfCustomer;

            });
        }

        /// <summary>
        /// Returns parked orders as full Sale objects; GetSalesOverviewsOfLocation reads the same
        /// location as lighter ParkedOrderDto summaries.
        /// </summary>
        public async Task<IGetSalesResult> GetSalesOfLocation(int locationId)
        {
            return await TryGetSales(async () =>
                await _bosApiService.GetParkedOrders(locationId));
        }

        public async Task<IGetSalesOverviewsResult> GetSalesOverviewsOfLocation(int locationId)
        {
            return await TryGetOverviews(async () =>
            {
                return await _bosApiService.GetParkedOrdersOverview(locationId);
            });
        }


        public async Task<IGetSalesResult> GetSalesForRefund(string transactionIdentifier)
        {
            return await TryGetSales(async () =>
                await _bosApiService.GetOrdersForRefund(transactionIdentifier));
        }

        /// <summary>
        /// Not wrapped in Try, so an exception from the service reaches the caller instead of
        /// becoming false.
        /// </summary>
        public async Task<bool> ReleasePosTicket(string transactionIdentifier, Guid transactionGuid)
        {

            return await _bosApiService.ReleasePosTicket(new PosTicketReservation
            {
                TransactionIdentifier = transactionIdentifier,
                TransactionGuid = transactionGuid
            });
        }

        /// <summary>
        /// Sends the same reservation shape as ReleasePosTicket but calls the restore-lock
        /// endpoint; exceptions reach the caller in the same way.
        /// </summary>
        public async Task<bool> ReleasePosTicketRestoreLock(string transactionIdentifier, Guid transactionGuid)
        {
            return await _bosApiService.ReleasePosTicketRestoreLock(new PosTicketReservation
            {
                TransactionIdentifier = transactionIdentifier,
                TransactionGuid = transactionGuid
            });
        }

        /// <summary>
        /// Differs from RegisterSelfCheckout only in the device type sent with the activation code.
        /// </summary>
        public async Task<IRegisterDeviceResult> RegisterDevice(IRegisterDeviceRequest registerDeviceRequest)
        {
            return await Try<RegisterDeviceResult>(async (result) =>
            {
                await Activate(registerDeviceRequest, result, DeviceTypeEnum.TillMobile);
            });
        }

        public async Task<IRegisterDeviceResult> RegisterSelfCheckout(IRegisterDeviceRequest registerDeviceRequest)
        {
            return await Try<RegisterDeviceResult>(async (result) =>
            {
                await Activate(registerDeviceRequest, result, DeviceTypeEnum.SelfCheckout);
            });
        }

        /// <summary>
        /// The inner try catches every exception itself, so Try's handler never runs here: no
        /// warning is logged, Exception stays unset, and ErrorMessage holds ex.ToString(), which
        /// includes the stack trace, instead of GetAllMessages.
        /// </summary>
        public async Task<IImportResult> Import(IImportRequest importRequest)
        {
            return await Try<ImportResult>(async (result) =>
            {

                try
                {
                    var dtos = await _bosApiService.GetUpdates(importRequest.LastImportId);
                    // Items is created only after GetUpdates returns, so when the fetch throws,
                    // the failed result keeps the default value of Items.
                    result.Items = new List<IImportResultItem>();

                    foreach (var dto in dtos)
                    {


                        var item = new ImportResultItem
                        {
                            Id = dto.Id,
                            BosRecordType = dto.RecordType,
                            BosRecordKey = dto.RecordKey,
                            BosRecordData = dto.RecordData
                        };
                        result.Items.Add(item);
                    }

                    result.Success = true;
                }
                catch (Exception ex)
                {
                    result.Success = false;
                    result.ErrorMessage = ex.ToString();
                }
            });
        }

        /// <summary>
        /// Fetches a single batch of at most BatchSize records from LastImportId and copies the
        /// reported totals; it does not loop, so asking for later batches is left to the caller.
        /// </summary>
        public async Task<IImportResultPaged> ImportPaged(IImportRequest importRequest)
        {
            return await Try<ImportResultPaged>(async (result) =>
            {
                try
                {
                    // TotalRecords and RemainingRecords are copied before the items are mapped, so
                    // if mapping throws, the failed result still carries both counts.
                    var pagedResult = await _bosApiService.GetUpdatesPaged(importRequest.LastImportId, importRequest.BatchSize);
                    result.TotalRecords = pagedResult.TotalCount;
                    result.RemainingRecords = pagedResult.RemainingCount;
                    result.Items = new List<IImportResultItem>();

                    foreach (var dto in pagedResult.Items)
                    {
                        var item = new ImportResultItem
                        {
                            Id = dto.Id,
                            BosRecordType = dto.RecordType,
                            BosRecordKey = dto.RecordKey,
                            BosRecordData = dto.RecordData
                        };
                        result.Items.Add(item);
                    }

                    result.Success = true;
                }
                catch (Exception ex)
                {
                    result.Success = false;
                    result.ErrorMessage = ex.ToString();
                }
            });
        }

        /// <summary>
        /// Each ticket is changed in place, because ConvertPosTicketLocalDates returns the same
        /// instance it receives. A null list from the delegate makes Select throw, and Try records
        /// that as a failed result.
        /// </summary>
        private async Task<IGetPosTicketsResult> TryGetPosTickets(Func<Task<IList<PosTicket>>> action)
        {
            return await Try<GetPosTicketsResult>(async (result) =>
            {
                var posTickets = await action();
                // Success is set before the tickets are converted; if conversion throws, Try's
                // catch sets it back to false.
                result.Success = true;
                result.PosTickets = posTickets.Select(s => ConvertPosTicketLocalDates(s))
                    .ToList();
            });
        }

        /// <summary>
        /// As in TryGetPosTickets, a null sequence makes ToList throw after Success was set, and
        /// Try sets it back to false.
        /// </summary>
        private async Task<IGetSalesResult> TryGetSales(Func<Task<IEnumerable<Sale>>> action)
        {
            return await Try<GetSalesResult>(async (result) =>
            {
                var sales = await action();
                result.Success = true;
                result.Sales = sales.ToList();
            });
        }

        /// <summary>
        /// Fills a GetOrderOverviewsResult and returns it through the IGetSalesOverviewsResult
        /// interface; null handling is the same as in TryGetSales.
        /// </summary>
        private async Task<IGetSalesOverviewsResult> TryGetOverviews(Func<Task<IEnumerable<ParkedOrderDto>>> action)
        {
            return await Try<GetOrderOverviewsResult>(async (result) =>
            {
                var sales = await action();
                result.Success = true;
                result.OrdersOverviews = sales.ToList();
            });
        }

        /// <summary>
        /// The delegate writes into the same instance that is returned. If it throws partway, the
        /// fields it already set stay on the result, next to Success = false. The new() constraint
        /// lets the method build the empty result itself.
        /// </summary>
        private async Task<TResult> Try<TResult>(Func<TResult, Task> action)
            where TResult : ISyncResult, new()
        {
            var result = new TResult();

            try
            {
                await action(result);
            }
            catch (Exception e)
            {
                // Only the message is logged here, at warning level; the full exception is kept on
                // the result for the caller.
                _logService?.Warning<SyncWebApi>(this, e.Message);
                result.Success = false;
                result.ErrorMessage = e.GetAllMessages();
                result.Exception = e;
            }

            // The task is already complete, so awaiting it just returns result without further
            // asynchrony.
            return await Task.FromResult(result);
        }

        /// <summary>
        /// Maps each record type to its local data class from Domain.Data or its Partial namespace.
        /// Any value without a case throws ArgumentOutOfRangeException, so a new record type needs
        /// a case here.
        /// </summary>
        public static Type GetPosType(FenritixExportRecordType recordType)
        {
            switch (recordType)
            {
                case FenritixExportRecordType.User:
                    return typeof(User);
                case FenritixExportRecordType.Item:
                    return typeof(Items.Item);
                case FenritixExportRecordType.ItemAddon:
                    return typeof(Items.ItemAddon);
                case FenritixExportRecordType.ItemGroup:
                    return typeof(Items.ItemGroup);
                case FenritixExportRecordType.ItemSubGroup:
                    return typeof(Items.ItemSubGroup);
                case FenritixExportRecordType.ItemBrand:
                    return typeof(Items.ItemBrand);
                case FenritixExportRecordType.ItemTag:
                    return typeof(Data.ItemTag);
                case FenritixExportRecordType.ItemTagMap:
                    return typeof(Data.ItemTagMap);
                case FenritixExportRecordType.ItemPrice:
                    return typeof(Data.ItemPrice);
                case FenritixExportRecordType.ItemTicketInfo:
                    return typeof(Items.ItemTicketInfo);
                case FenritixExportRecordType.ItemVariants:
                    return typeof(Data.ItemVariant);
                case FenritixExportRecordType.ItemComponents:
                    return typeof(Data.ItemComponent);
                case FenritixExportRecordType.Location:
                    return typeof(Location);
                case FenritixExportRecordType.Floor:
                    return typeof(Floor);
                case FenritixExportRecordType.Device:
                    return typeof(Device);
                case FenritixExportRecordType.DeviceMenuConfiguration:
                    return typeof(Data.DeviceMenuConfiguration);
                case FenritixExportRecordType.ReceiptConfiguration:
                    return typeof(Data.ReceiptConfiguration);
                case FenritixExportRecordType.DeviceSettingOverview:
                    return typeof(Data.ImportedSettingItem);
                case FenritixExportRecordType.Promotion:
                    return typeof(Data.Promotion);
                case FenritixExportRecordType.PromotionSetting:
                    return typeof(Data.PromotionSetting);
                case FenritixExportRecordType.VatGroup:
                    return typeof(Data.VatGroup);
                case FenritixExportRecordType.ItemImage:
                    return typeof(Data.ItemImage);
                case FenritixExportRecordType.ItemFormSchema:
                    return typeof(Data.ItemFormSchema);
                case FenritixExportRecordType.Currency:
                    return typeof(Data.Currency);
                default:
                    throw new ArgumentOutOfRangeException(nameof(recordType), recordType, null);
            }
        }

        /// <summary>
        /// A false return can mean either that the service answered not alive or that the call
        /// threw; the two are told apart only by the logged exception.
        /// </summary>
        public async Task<bool> CheckConnection()
        {
            try
            {
                return await _bosApiService.IsAlive();
            }
            catch (Exception ex)
            {
                _logService.Exception<SyncWebApi>(ex);
            }

            return false;
        }

        /// <summary>
        /// AllowPaymentOnAccount is filled from AllowedPayByInvoice; the other fields copy across
        /// under the same names.
        /// </summary>
        public async Task<ICustomerSearchResult> SearchForCustomers(string searchTerm)
        {
            return await Try<CustomerSearchResult>(async (result) =>
            {
                var customers = await _bosApiService.Search(new CustomerSearch { SearchTerm = searchTerm });

                result.Customers = customers.Select(s => new Customer()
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

                // Success is set only after the whole list has been mapped, so a failed mapping
                // leaves it at its default while Try records the error.
                result.Success = true;
            });
        }

        /// <summary>
        /// Logs and then rethrows, so unlike the Try-based methods the caller gets an exception
        /// rather than a result object; the other two getters below behave the same way.
        /// </summary>
        public async Task<string> GetIdentityCertificate()
        {
            try
            {
                return await _bosApiService.GetIdentityCertificate();
            }
            catch (Exception ex)
            {
                _logService.Exception<SyncWebApi>(ex);
                throw ex;
            }
        }

        public async Task<string> GetAuthorizationCertificate()
        {
            try
            {
                return await _bosApiService.GetAuthorizationCertificate();
            }
            catch (Exception ex)
            {
                _logService.Exception<SyncWebApi>(ex);
                throw ex;
            }
        }

        public async Task<string> GetAuthorizationPassword()
        {
            try
            {
                return await _bosApiService.GetAuthorizationPassword();
            }
            catch (Exception ex)
            {
                _logService.Exception<SyncWebApi>(ex);
                throw ex;
            }
        }

        /// <summary>
        /// ToLocalTime shifts the value by the machine's offset, so 10:00 UTC becomes 12:00 on a
        /// device two hours ahead of UTC. The ticket is changed and returned as the same object.
        /// </summary>
        private static PosTicket ConvertPosTicketLocalDates(PosTicket posTicket)
        {
            posTicket.TransactionDate = posTicket.TransactionDate.ToLocalTime();
            posTicket.Created = posTicket.Created.ToLocalTime();
            return posTicket;
        }

        /// <summary>
        /// Uploads the zipped database bytes; exceptions from the service reach the caller.
        /// </summary>
        public async Task SaveMobileDatbase(byte[] zipData, int? timeoutInSeconds = null)
        {
            await _bosApiService.SaveMobileDatabase(zipData);
        }

        /// <summary>
        /// This overload sends the backup string through UploadFile rather than through the zip
        /// upload.
        /// </summary>
        public async Task SaveMobileDatbase(string backup)
        {
            await _bosApiService.UploadFile(backup);
        }

        /// <summary>
        /// This passthrough and the two below it are not wrapped in Try, so service exceptions
        /// reach the caller.
        /// </summary>
        public async Task<OrderReservationResult> ReserveOrder(Guid transactionGuid)
        {
            return await _bosApiService.ReserveOrder(transactionGuid);
        }

        public async Task<byte[]> GetSecondScreenImage(string storeId)
        {
            return await _bosApiService.GetSecondScreenImage(storeId);
        }

        public async Task<PosTicketBalanceReport> GetCashcount(CashcountType cashcountType, int userId)
        {
            return await _bosApiService.GetCashcount(cashcountType, userId);
        }

        /// <summary>
        /// An empty ErrorMessage in the response marks success; otherwise only ErrorMessage is
        /// copied, and Success keeps its default.
        /// </summary>
        private async Task Activate(IRegisterDeviceRequest registerDeviceRequest, RegisterDeviceResult result, DeviceTypeEnum deviceTypeEnum)
        {
            var response = await _bosApiService.Activate(registerDeviceRequest.Code, deviceTypeEnum);

            if (string.IsNullOrEmpty(response.ErrorMessage))
            {
                result.ApiToken = response.ApiToken;
                result.CompanyId = response.CompanyId;
                result.DefaultUserId = response.DefaultUserId;
                result.CompanyName = response.CompanyName;
                result.DeviceId = response.DeviceId;
                result.DeviceName = response.DeviceName;
                result.DeviceNumber = response.DeviceNumber;
                result.SeqUrl = response.SeqUrl;
                result.SeqApiKey = response.SeqKey;
                result.LocationId = response.LocationId;
                result.LocationName = response.LocationName;
                result.LastShiftId = response.LastShiftId;
                result.LastTicketNumber = response.LastTicketNumber;
                result.UsePaymentTerminal = response.UsePaymentTerminal;
                result.TID = response.TID;
                result.Guid = response.Guid;
                result.FiscalizationType = response.FiscalizationType;
                result.FiscalizationConfiguration = response.FiscalizationConfiguration;
                result.EftProviderType = response.EftProvider;
                result.ExternalUrl = response.ExternalUrl;
                result.CountryISOCode = response.CountryISOCode;
                result.CompanyBusinessId = response.CompanyBusinessId;
                result.ExternalPrinterId = response.ExternalPrinterId;
                result.CompanyBrand = response.CompanyBrand;
                // These settings reach the local enums through plain casts; a number with no
                // matching member casts without error and gives an undefined enum value.
                result.ReceiptPrintingMode = (ReceiptPrintingMode)response.CompanySettings.ReceiptPrintingMode;
                result.SaleMode = (SaleModeEnum)response.CompanySettings.SaleMode;
                // From here on CompanySettings is read without a null check; a null value throws
                // here, and Try turns that into a failed result that keeps the fields copied
                // above.
                result.AskRemarkOnHold = response.CompanySettings.AskRemarkOnHold;
                result.AskMergeOnHold = response.CompanySettings.AskMergeOnHold;
                result.AskPrintInvoice = response.CompanySettings.AskPrintInvoice;
                result.PrintMerchantCopyMode = (EftReceiptMerchantCopyPrintModeEnum)response.CompanySettings.PrintMerchantCopyMode;
                result.AskCustomerInfo = response.CompanySettings.AskCustomerInfo;
                result.IsEnabled = response.IsEnabled;
                result.AirportCode = response.CompanySettings.AirportCode;
                result.PriceLineEu = response.CompanySettings.PriceLineEu;
                result.PriceLineNeu = response.CompanySettings.PriceLineNeu;
                result.GroupSaleLines = response.CompanySettings.GroupSaleLines;
                result.SecondScreenImageStoreItemId = response.CompanySettings.SecondScreenImageStoreItemId;
                result.SecondScreenImageFileName = response.CompanySettings.SecondScreenImageFileName;
                result.UseVat = response.CompanySettings.UseVat;
                result.AllowedDifference = response.CompanySettings.AllowedDifference;
                result.CashcountMode = (CashcountModeEnum)response.CompanySettings.CashcountMode;
                result.TagMenuRestrictTagAssociation = response.CompanySettings.TagMenuRestrictTagAssociation;
                result.KitchenPolicy = (KitchenPolicyEnum)response.CompanySettings.KitchenPolicy;
                result.MobileDbPassword = response.MobileDbPassword;
                // Success is set before the remaining fields are copied; if a later line throws,
                // Try sets it back to false.
                result.Success = true;
                // A null or empty provider list both give an empty list, so callers never get null
                // EftProviders on success.
                result.EftProviders = response.EftProviders != null && response.EftProviders.Count > 0
                    ? response.EftProviders.Select(x => new DeviceEftProvider { Configuration = x.Configuration, Name = x.Name, Id = x.Id, ProviderType = x.ProviderType }).ToList()
                    : new List<DeviceEftProvider>();
                result.PrintKitchenRemarkArea = response.CompanySettings.PrintKitchenRemarkArea;
                // Zero or a negative count becomes 1, so at least one kitchen receipt is set; a
                // value of 3 stays 3 and 0 becomes 1.
                result.KitchenReceiptCount = response.CompanySettings.KitchenReceiptCount > 0 ? response.CompanySettings.KitchenReceiptCount : 1;
                result.ReceiptBarcodeMode = (Alvono.Base.Base.Enums.ReceiptBarcodeEnum)response.CompanySettings.ReceiptBarcodeMode;
                result.BocaTemplateFileStoreItemId = response.CompanySettings.BocaTemplateFileStoreItemId;
                result.BocaTemplateFileName = response.CompanySettings.BocaTemplateFileName;
                result.LastOrderNumber = response.LastOrderNumber;
                result.OrderNumberPrintingPolicy = response.CompanySettings.OrderNumberPrintingPolicy;
                result.UseLocalParking = response.CompanySettings.UseLocalParking;
            }
            else
            {
                result.ErrorMessage = response.ErrorMessage;
            }
        }
    }
}
