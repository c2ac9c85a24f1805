/*
 * Talks over HTTP to the local proxy device on port 8088 of its configured IP address. Each public
 * call builds the HttpManager on first use and reuses it afterwards, so a ProxyDeviceIp saved
 * later is not picked up by this instance. Failures, including a missing proxy IP, are logged and
 * returned as null or false instead of thrown; only the line-based MoveOrder throws.
 */
using Alvono.Base.ApiComunication;
using Alvono.Base.Base.Enums;
using KitchenScreen.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using QuabeZo.Shared.Models.Orders;

namespace KitchenScreen.Services
{
    public class LocalServerApiService : IKitchenApiService
    {
        private readonly IConfigurationService _configurationService;
        private readonly ILogService _logService;
        /// <summary>
        /// Null until the first call; InitClient creates it.
        /// </summary>
        private HttpManager _httpClient;

        public LocalServerApiService(IConfigurationService configurationService, ILogService logService)
        {
            _configurationService = configurationService;
            _logService = logService;
        }

        public async Task<List<KitchenOrderDto>> GetKitchenOrders()
        {
            try
            {
                if (_httpClient == null)
                {
                    InitClient();
                }

                // Returns null on any failure, so callers must tell an empty list apart from a
                // failed request.
                return await _httpClient.GetAsync<List<KitchenOrderDto>>($"posticket/GetPosTicketOrders?kitchenScreenId={_configurationService.Config.DeviceId}");
            }
            catch (Exception ex)
            {
                _logService.Exception<WebApiClient>(ex, false, "GetPosTicketOrders", "");
                return null; 
            }
        }

        public async Task<User> Login(string pinCode)
        {
            try
            {
                if (_httpClient == null)
                {
                    InitClient();
                }

                // Returns null when sign-in fails for any reason, and the log entry records the
                // proxy IP that was used.
                return await _httpClient.GetAsync<User>($"posticket/SignIn?pinCode={pinCode}");
            }
            catch (Exception ex)
            {
                _logService.Exception<WebApiClient>(ex, false, nameof(Login), $"Failed to login (proxyIp: {_configurationService.Config.ProxyDeviceIp}) - {ex.Message}");
                return null;
            }
        }

        public async Task<bool> Deactivate()
        {
            try
            {
                if (_httpClient == null)
                {
                    InitClient();
                }

                var result = await _httpClient.GetAsync<bool>($"posticket/disableKitchenScreen?deviceId={_configurationService.Config.DeviceId}");
                return result;
            }
            catch (Exception ex)
            {
                _logService.Exception<WebApiClient>(ex, false, nameof(Deactivate), "");
                return false;
            }
        }

        public async Task<bool> UpdateState(Guid saleGuid, IEnumerable<KitchenOrderLineDto> lines)
        {
            try
            {
                if (_httpClient == null)
                {
                    InitClient();
                }

                // Sends one POST per line, each logged first. If a request throws, the remaining
                // lines are not sent, lines already posted stay updated, and false is returned. An
                // empty sequence sends nothing and returns true.
                foreach (var line in lines)
                {
                    _logService.Information<WebApiClient>($"State changed to {line.State} for order {saleGuid}");    
                    await _httpClient.PostAsync("posticket/UpdateOrderKitchenState?", new { saleGuid, lastState = line.State, lineGuuid = line.LineGuid });
                }

                return true;
            }
            catch (Exception ex)
            {
                _logService.Exception<WebApiClient>(ex, false, nameof(UpdateState), "");
                return false;
            }
        }

        public async Task<bool> MoveOrder(long orderId)
        {
            try
            {
                if (_httpClient == null)
                {
                    InitClient();
                }

                var response = await _httpClient.GetAsync<bool>($"posticket/moveOrder?orderid={orderId}");
                return response;
            }
            catch (Exception ex)
            {
                _logService.Exception<WebApiClient>(ex, false, nameof(MoveOrder), "");
                return false;
            }
        }

        private void InitClient()
        {
            // The throw happens inside each caller's try, so a missing IP is logged and reported
            // as a null or false result.
            if (string.IsNullOrWhiteSpace(_configurationService.Config.ProxyDeviceIp))
                throw new InvalidOperationException("Proxy with invalid ip");

            var url = $"http://{_configurationService.Config.ProxyDeviceIp.TrimEnd('/')}:8088/api/";

            _httpClient = new HttpManager(url);
            _httpClient.Timeout = TimeSpan.FromSeconds(30);
        }

        public Task<bool> MoveOrder(IEnumerable<KitchenOrderLineDto> line)
        {
            // Unlike the other members, this throw is not caught, so it reaches the caller.
            throw new NotSupportedException("Moving order lines is not supported by the local server.");
        }
    }
}
