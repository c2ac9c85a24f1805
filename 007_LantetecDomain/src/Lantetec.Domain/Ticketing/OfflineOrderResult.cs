/*
 * Holds what OfflineOrder gathers on success: the reseller's items, the chosen reseller and the
 * entered order reference.
 */
using System.Collections.Generic;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Ticketing;

namespace Lantetec.Domain.Services.SaleServices
{
    public class OfflineOrderResult
    {
        public IReadOnlyList<Item> Items { get; set; }
        public string OrderReference { get; set; }
        public ResellerInfo Reseller { get; set; }
    }
}
