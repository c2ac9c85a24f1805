/*
 * Sync result that carries a list of Sale objects, used both for location sales and for refund
 * lookups.
 */
using System.Collections.Generic;

using Alvono.SaleModel;

namespace Lantetec.Domain.Sync
{
    public interface IGetSalesResult : ISyncResult
    {
        IList<Sale> Sales { get; set; }
    }
}
