/*
 * Forwards screen and sale requests to a customer-facing device through the back-office API
 * service, using the mobile web API address held in global state. Every public call goes through
 * one guard. The guard returns null when the feature is off or no address is set, and it turns any
 * exception from the call into a logged entry and a null result. Callers therefore never see an
 * exception from the device.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    /// <summary>
    /// The customer's second device (at the mobile web api address) when the till uses one: it shows the page the till
    /// asks for (screen/post) and the current sale (sale/post), through BosApiService's second-screen calls.
    /// </summary>
    public class SecondDeviceService : ISecondDeviceService
    {
        private readonly BosApiService _bosApiService;
        private readonly IGlobalState _globalState;
        private readonly ILogService _logService;

        public SecondDeviceService(BosApiService bosApiService, IGlobalState globalState, ILogService logService)
        {
            _bosApiService = bosApiService;
            _globalState = globalState;
            _logService = logService;
        }

        public Task<string> GetActivePageAsync() => Call(url => _bosApiService.GetScreen(url));

        public Task<string> ShowMainPageAsync() => Call(url => _bosApiService.PostScreen(url, "MainPage"));

        public Task<string> ShowSalePageAsync() => Call(url => _bosApiService.PostScreen(url, "SalePage"));

        /// <summary>
        /// The sale is sent as its serialized text.
        /// </summary>
        public Task<string> SendSaleAsync(Sale sale, ILocalizer localizer) => Call(url => _bosApiService.PostSale(url, sale.Serialize()));

        private async Task<string> Call(Func<string, Task<string>> call)
        {
            if (!_globalState.UseSecondDeviceService || string.IsNullOrWhiteSpace(_globalState.MobileWebApiUrl))
                return null;
            try
            {
                return await call(_globalState.MobileWebApiUrl);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so an unreachable device gives the same
                // null as a disabled feature.
                _logService.Exception<SecondDeviceService>(ex, false, nameof(Call), "Second device not reached");
                return null;
            }
        }
    }
}
