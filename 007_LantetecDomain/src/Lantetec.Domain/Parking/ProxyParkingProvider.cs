using System.Collections.Generic;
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

        public Task<IGetSalesOverviewsResult> GetSalesOverviewsOfLocation(int locationId)
        {
            return ((IGetSalesOverviewsResult)new GetOrderOverviewsResult()
            {
                OrdersOverviews = new List<ParkedOrderDto>()
            }).ToTask();
        }

        public Task<OrderReservationResult> Reserve(System.Guid guid)
        {
            return _localServerApiService.ReserveOrderForRestore(_globalState.DeviceId,
                guid);
        }
    }
}
