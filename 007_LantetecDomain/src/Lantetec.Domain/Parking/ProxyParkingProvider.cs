/*
 * Gets parked sales and reservations by asking the local server API instead of local storage.
 * Overviews are built from the sales the server returns, and reservations are passed straight
 * through along with this device's id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.Sync;
using Lantetec.Domain.Sync;
using QuabeZo.Shared.Models.Orders;

namespace Lantetec.Domain.Parking
{
    public class ProxyParkingProvider : IParkingProvider
    {
        private readonly ILocalServerApiService _localServerApiService;
        private readonly IGlobalState _globalState;

        public ProxyParkingProvider(ILocalServerApiService localServerApiService, IGlobalState globalState)
        {
            _localServerApiService = localServerApiService;
            _globalState = globalState;
        }

        /// <summary>
        /// Only the guid, total amount, remark and first line's item description are filled; the
        /// creation time, room and table stay unset. A sale with no lines gets a null
        /// FirstItemName. A null Sales list gives an empty list, while Success is copied from the
        /// server reply.
        /// </summary>
        public async Task<IGetSalesOverviewsResult> GetSalesOverviewsOfLocation(int locationId)
        {
            var sales = await _localServerApiService.GetSalesOfLocation(locationId); // the sales the master till holds on hold
            return new GetOrderOverviewsResult()
            {
                Success = sales.Success,
                OrdersOverviews = sales.Sales?.Select(s => new ParkedOrderDto { SaleGuid = s.Guid, Amount = s.TotalAmount, Remark = s.Remark, FirstItemName = s.SaleLines.FirstOrDefault()?.ItemDescription }).ToList() ?? new List<ParkedOrderDto>()
            };
        }

        /// <summary>
        /// The device id from the global state is sent together with the order guid.
        /// </summary>
        public Task<OrderReservationResult> Reserve(System.Guid guid)
        {
            return _localServerApiService.ReserveOrderForRestore(_globalState.DeviceId,
                guid);
        }
    }
}
