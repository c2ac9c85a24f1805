/*
 * A client for the point-of-sale local server, reached over plain HTTP on port 8088: it stores
 * tickets, fetches tickets and on-hold sales, takes and releases refund and restore reservations,
 * and looks up order numbers. Each public method gets its connection through GetClient, which
 * finds the proxy device in the device repository and keeps one HttpClient aimed at it. Each call
 * is wrapped so that failures, including an unknown proxy, are logged and turned into a failed
 * result, false, NotFound or -1 instead of being thrown. Dispose drops the cached client, and a
 * later call builds a new one.
 */
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket.Base;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Sync;
using Lantetec.Ticketstorage;
using QuabeZo.Shared.Models;
using QuabeZo.Shared.Models.Orders;

namespace Lantetec.Domain.Services
{
    public class LocalServerApiService : ILocalServerApiService, IDisposable
    {
        readonly IRepository<Device> _deviceRepository;
        readonly IGlobalState _globalState;
        readonly ILogService _logService;

        /// <summary>
        /// The cached client shared by all calls; GetClient creates it lazily and replaces it
        /// whenever the proxy's base address changes.
        /// </summary>
        HttpClient _httpClient;

        public LocalServerApiService(IRepository<Device> deviceRepository,
                                     IGlobalState globalState,
                                     ILogService logService)
        {
            _deviceRepository = deviceRepository;
            _globalState = globalState;
            _logService = logService;
        }

        /// <summary>
        /// Posts the serialized ticket as a UTF-8 JSON body; success means only that the server
        /// answered with a 2xx status, and the response body is not read.
        /// </summary>
        public async Task<IExportResult> Store(PosTicket posTicket)
        {
            try
            {
                var serializedPosTicket = posTicket.Serialize();

                var client = GetClient();

                var responses = await client.PostAsync("posticket/store", new StringContent(serializedPosTicket, Encoding.UTF8, "application/json"));

                // A non-2xx status throws HttpRequestException here, which the catch below turns
                // into a failed ExportResult carrying the exception message.
                responses.EnsureSuccessStatusCode();

                IExportResult exportResult = new ExportResult
                {
                    Success = true
                };

                return exportResult;
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalServerApiService>(ex, true, nameof(Store), $"Failed to store posticket { posTicket.Guid} in local server");

                IExportResult exportResult = new ExportResult
                {
                    ErrorMessage = ex.Message,
                    Success = false
                };

                return exportResult;
            }
        }

        public async Task<IGetPosTicketsResult> GetPosTicketsOfCustomer(string customerReference)
        {
            try
            {
                // The reference is placed in the query string exactly as given.
                var response = await GetClient().GetAsync($"posticket/GetCustomerTransactions?customerReference={ customerReference }");

                response.EnsureSuccessStatusCode();

                // The server wraps each ticket in a TransactionStorageItem; only the inner
                // PosTicket objects are handed back to the caller.
                var transactionStorageItems = (await response.Content.ReadAsStringAsync()).Deserialize<List<TransactionStorageItem>>();

                var posTickets = transactionStorageItems.Select(s => s.PosTicket).ToList();

                IGetPosTicketsResult getPosTicketResult = new GetPosTicketsResult
                {
                    PosTickets = posTickets,
                    Success = true
                };

                return getPosTicketResult;
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalServerApiService>(ex, true, nameof(GetPosTicketsOfCustomer), $"Failed to get customer { customerReference } postickets from local server");

                var result = new GetPosTicketsResult
                {
                    Success = false,
                    ErrorMessage = ex.Message
                };

                return result;
            }
        }

        /// <summary>
        /// Builds the base address from the proxy device on every call, so a change of
        /// ProxyDeviceId or of the device's IP takes effect on the next request. Both guard
        /// failures throw InvalidOperationException, which every caller catches and reports as a
        /// failed result.
        /// </summary>
        HttpClient GetClient()
        {
            var proxyDevice = _deviceRepository
                            .GetAll(d => d.Id == _globalState.ProxyDeviceId)
                            .FirstOrDefault();

            if (proxyDevice == null)
            {
                throw new InvalidOperationException("Unknown proxy");
            }

            if (string.IsNullOrWhiteSpace(proxyDevice.IpAddress))
            {
                throw new InvalidOperationException("Proxy with invalid ip");
            }

            var requestUriHost = "";

            // When this device is itself the proxy, the loopback address is used instead of its
            // recorded IP.
            if (proxyDevice.Id == _globalState.DeviceId)
            {
                requestUriHost = "http://127.0.0.1:8088/api/";
            }
            else
            {
                requestUriHost = $"http://{ proxyDevice.IpAddress.TrimEnd('/') }:8088/api/";
            }

            // AbsoluteUri is the normalized form of the base address, so the cached client is kept
            // only while it matches the freshly built string; otherwise a new client replaces it.
            if (_httpClient == null || _httpClient.BaseAddress.AbsoluteUri != requestUriHost)
            {
                var httpClient = new HttpClient
                {
                    BaseAddress = new Uri(requestUriHost)
                };

                _httpClient = httpClient;
            }

            return _httpClient;
        }

        public async Task<IGetPosTicketsResult> GetPosTicketsForRefund(string transactionIdentifier)
        {
            try
            {
                var response = await GetClient().GetAsync($"posticket/GetTransactionForRefund?identifier={ transactionIdentifier }");

                response.EnsureSuccessStatusCode();

                // Unlike the customer lookup, this endpoint returns bare PosTicket objects rather
                // than storage wrappers.
                var posTickets = (await response.Content.ReadAsStringAsync()).Deserialize<List<PosTicket>>();

                IGetPosTicketsResult getPosTicketResult = new GetPosTicketsResult
                {
                    PosTickets = posTickets,
                    Success = true
                };

                return getPosTicketResult;
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalServerApiService>(ex, true, nameof(GetPosTicketsForRefund), $"Failed to get posticket { transactionIdentifier } for refund from local server");

                var result = new GetPosTicketsResult
                {
                    Success = false,
                    ErrorMessage = ex.Message
                };

                return result;
            }
        }

        public async Task<IGetSalesResult> GetSalesOfLocation(int locationId)
        {
            try
            {
                var response = await GetClient().GetAsync($"posticket/GetOnHoldSales?locationId={ locationId }");

                response.EnsureSuccessStatusCode();

                // The payload is a JSON array of strings, each of which is itself a serialized
                // Sale, so it is deserialized twice: first into strings, then each string into a
                // Sale.
                var sales = (await response.Content.ReadAsStringAsync()).Deserialize<List<string>>().Select(s => s.Deserialize<Sale>()).ToList();

                IGetSalesResult result = new GetSalesResult
                {
                    Sales = sales,
                    Success = true
                };

                return result;
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalServerApiService>(ex, true, nameof(GetSalesOfLocation), $"Failed to get posticket of locations { locationId } from local server");

                var result = new GetSalesResult
                {
                    Success = false,
                    ErrorMessage = ex.Message
                };

                return result;
            }
        }

        public async Task<bool> ReleasePosTicketRefundLock(int deviceId, Guid transactionGuid)
        {
            try
            {
                var response = await GetClient().GetAsync($"posticket/ReleasePosTicketRefundLock?deviceId={ deviceId }&transactionGuid={ transactionGuid }");

                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();

                // The body must be text that Convert.ToBoolean accepts, such as "true" or "False";
                // anything else throws FormatException, and the method returns false.
                return Convert.ToBoolean(content);
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalServerApiService>(this, ex, true, nameof(ReleasePosTicketRefundLock), $"Failed to release posticket refund lock for device { deviceId } and transaction { transactionGuid }");

                // Any failure, including one from GetClient or the status check, yields false.
                return false;
            }
        }

        public async Task<bool> ReleasePosTicketRestoreLock(int deviceId, Guid transactionGuid)
        {
            try
            {
                // Mirrors the refund lock release, with the same text-to-boolean reply and false
                // on failure.
                var response = await GetClient().GetAsync($"posticket/ReleasePosTicketRestoreLock?deviceId={ deviceId }&transactionGuid={ transactionGuid }");

                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();

                return Convert.ToBoolean(content);
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalServerApiService>(this, ex, true, nameof(ReleasePosTicketRestoreLock), $"Failed to release posticket restore lock for device { deviceId } and transaction { transactionGuid }");

                return false;
            }
        }

        public async Task<TransactionReservationResult> ReservePosTicketForRefund(int deviceId, Guid transactionGuid)
        {
            try
            {
                var response = await GetClient().GetAsync($"posticket/ReservePosTickerForRefund?deviceId={ deviceId }&transactionGuid={ transactionGuid }");

                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();

                // The server's reply is deserialized directly, so the returned status is whatever
                // the server decided about the reservation.
                return content.Deserialize<TransactionReservationResult>();
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalServerApiService>(this, ex, true, nameof(ReservePosTicketForRefund), $"Failed to reserve posticket for refund for device { deviceId } and transaction { transactionGuid }");

                // Any failure, including an unreachable server or an unknown proxy, is reported
                // with status NotFound.
                return new TransactionReservationResult
                {
                    Status = Alvono.Base.Common.Enums.PosTicketReservationEnum.NotFound
                };
            }
        }

        public async Task<OrderReservationResult> ReserveOrderForRestore(int deviceId, Guid saleGuid)
        {
            try
            {
                // The sale GUID is sent under the transactionGuid query parameter name.
                var response = await GetClient().GetAsync($"posticket/ReserveOrderForRestore?deviceId={ deviceId }&transactionGuid={ saleGuid }");

                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();

                return content.Deserialize<OrderReservationResult>();
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalServerApiService>(this, ex, true, nameof(ReserveOrderForRestore), $"Failed to reserve order for restore for device { deviceId } and transaction { saleGuid }");

                return new OrderReservationResult
                {
                    ReservationStatus = Alvono.Base.Common.Enums.PosTicketReservationEnum.NotFound
                };
            }
        }

        public async Task<int> GetOrderNumber(Guid guid)
        {
            try
            {
                var response = await GetClient().GetAsync($"posticket/GetOrderNumber?guid={ guid }");

                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();

                // The body is parsed as a plain integer; a non-numeric reply throws and ends up as
                // -1.
                return Convert.ToInt32(content);
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalServerApiService>(this, ex, true, nameof(GetOrderNumber), $"Failed to get order number for posticket guid { guid }");

                // -1 tells the caller that the lookup failed.
                return -1;
            }
        }

        public void Dispose()
        {
            try
            {
                // Disposing and clearing the field means the next GetClient call builds a fresh
                // client instead of reusing a disposed one.
                _httpClient?.Dispose();

                _httpClient = null;
            }
            catch (Exception ex)
            {
                _logService.Exception<LocalServerApiService>(this, ex, false, nameof(Dispose));
            }
        }
    }
}
