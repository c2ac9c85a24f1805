/*
 * Declares the calls the kitchen screen makes to its backend: fetching orders, logging in with a
 * PIN, deactivating, and updating the state of order lines or moving them. Three of the five calls
 * report success as a boolean.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantetec.Domain.Data;
using QuabeZo.Shared.Models.Orders;

namespace KitchenScreen.Interfaces
{
    public interface IKitchenApiService
    {
        Task<List<KitchenOrderDto>> GetKitchenOrders();
        Task<User> Login(string pinCode);
        Task<bool> Deactivate();
        Task<bool> UpdateState(Guid saleGuid, IEnumerable<KitchenOrderLineDto> line);
        Task<bool> MoveOrder(IEnumerable<KitchenOrderLineDto> line);
    }
}
