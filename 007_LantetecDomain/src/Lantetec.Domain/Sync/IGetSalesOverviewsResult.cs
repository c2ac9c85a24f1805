/*
 * Sync result that carries ParkedOrderDto overviews, returned by ISyncWebApi and by
 * IParkingProvider for a location.
 */
using System.Collections.Generic;
using QuabeZo.Shared.Models.Orders;

namespace Lantetec.Domain.Sync
{
    public interface IGetSalesOverviewsResult : ISyncResult
    {
        IList<ParkedOrderDto> OrdersOverviews { get; set; }
    }
}
