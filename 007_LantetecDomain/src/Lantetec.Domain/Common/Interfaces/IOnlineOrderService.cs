/*
 * Async operations on online orders: search by term, fetch by barcode, rebook with rebooking
 * details, update, and reload an order. Rebook and Update report success as a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.SaleModel;
using Lantetec.Domain.Ticketing;

namespace Lantetec.Domain.Interfaces
{
    public interface IOnlineOrderService
    {
        Task<IReadOnlyList<OnlineOrder>> Search(string term);

        Task<OnlineOrder> GetByBarcode(string barcode);

        Task<bool> Rebook(OnlineOrder order, OnlineOrderRebooking rebookInfo);

        Task<bool> Update(OnlineOrder order);

        Task<OnlineOrder> Reload(OnlineOrder order);
    }
}
