/*
 * A pass-through provider: the location id and guid go unchanged to the sync web API, and its task
 * is returned as is, with no mapping or local lookup.
 */
using System.Threading.Tasks;
using Alvono.Base.Extensions;
using Lantetec.Domain.Sync;
using QuabeZo.Shared.Models.Orders;

namespace Lantetec.Domain.Parking
{
    public class RemoteParkingProvider : IParkingProvider
    {
        private readonly ISyncWebApi _syncWebApi;

        public RemoteParkingProvider(ISyncWebApi syncWebApi)
        {
            _syncWebApi = syncWebApi;
        }

        public Task<IGetSalesOverviewsResult> GetSalesOverviewsOfLocation(int locationId)
        {
            return _syncWebApi.GetSalesOverviewsOfLocation(locationId);
        }

        public Task<OrderReservationResult> Reserve(System.Guid guid)
        {
            return _syncWebApi.ReserveOrder(guid);
        }
    }
}
