/*
 * Implements the kitchen API by forwarding each call to a WebApiClient, which the constructor
 * builds once from the same configuration, log and app-info services.
 * ConfigurationService.GetKitchenApiService returns this implementation when the configuration has
 * UseCloud set.
 */
using Alvono.Base.Base.Enums;
using KitchenScreen.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using QuabeZo.Shared.Models.Orders;

namespace KitchenScreen.Services
{
    public class CloudApiService : IKitchenApiService
    {

        private readonly IConfigurationService _configurationService;
        private readonly ILogService _logService;
        private readonly IAppInfo _appInfo;
        private readonly WebApiClient _webApiClient;

        public CloudApiService(IConfigurationService configurationService, ILogService logService, IAppInfo appInfo)
        {
            _configurationService = configurationService;
            _logService = logService;
            _appInfo = appInfo;
            _webApiClient = new WebApiClient(_configurationService, _logService, _appInfo);
        }

        public async Task<bool> Deactivate()
        {
            return await _webApiClient.Deactivate();
        }

        public async Task<List<KitchenOrderDto>> GetKitchenOrders()
        {
            return await _webApiClient.GetOrders();
        }

        public async Task<User> Login(string pinCode)
        {
            return await _webApiClient.Login(pinCode);
        }

        /// <summary>
        /// Moving lines is carried out through the client's remove call.
        /// </summary>
        public async Task<bool> MoveOrder(IEnumerable<KitchenOrderLineDto> lines)
        {
            return await _webApiClient.RemoveAsync(lines);
        }

        public async Task<bool> UpdateState(Guid saleGuid, IEnumerable<KitchenOrderLineDto> lines)
        {
            // Lines in Preparing are sent first, then lines in Ready. If the first call returns
            // false, the method returns false without sending the Ready lines. Lines in any other
            // state are sent in neither call, and lines is enumerated once for each filter.
            if (!await _webApiClient.PrepareAsync(lines.Where(x => x.State == PosTicketOrderKitchenState.Preparing))) return false;
            if (!await _webApiClient.FinishAsync(lines.Where(x => x.State == PosTicketOrderKitchenState.Ready))) return false;
            return true;
        }
    }
}
