/*
 * Offline ordering through resellers: search resellers by text, load one reseller's items, handle
 * a sale's payment and build an order reference from a number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.SaleModel;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Ticketing;

namespace Lantetec.Domain.Interfaces
{
    public interface IOfflineOrderService
    {
        Task<IList<ResellerInfo>> GetResellers(string searchText);

        Task<IReadOnlyList<Item>> GetResellerItems(ResellerInfo reseller);

        void HandlePayment(Sale sale);

        string GenerateOrderReference(int number);

    }
}
