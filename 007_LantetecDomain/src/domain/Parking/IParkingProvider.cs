/*
 * Reserves by Guid and lists location sales overviews, using the same result types as
 * ISyncWebApi's ReserveOrder and GetSalesOverviewsOfLocation.
 */
#region

using System;
using System.Threading.Tasks;
using Lantetec.Domain.Sync;
using QuabeZo.Shared.Models.Orders;

#endregion

namespace Lantetec.Domain.Parking;

public interface IParkingProvider
{
    Task<OrderReservationResult> Reserve(Guid guid);
    Task<IGetSalesOverviewsResult> GetSalesOverviewsOfLocation(int locationId);
}
