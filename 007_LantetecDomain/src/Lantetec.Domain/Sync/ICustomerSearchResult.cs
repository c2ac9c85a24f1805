/*
 * Sync result that carries the list of Customer objects returned by SearchForCustomers.
 */
using System.Collections.Generic;

using Alvono.SaleModel;

namespace Lantetec.Domain.Sync
{
    public interface ICustomerSearchResult : ISyncResult
    {
        IList<Customer> Customers { get; set; }
    }
}
