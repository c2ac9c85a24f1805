/*
 * Links orders to kitchen screen devices. ProcessPosTicket and ProcessSale accept tickets or
 * sales, and SendOrderToKitchenScreen sends a KitchenOrderDto to a given screen device and returns
 * an int. Order lines can be moved between screens by Guid, with the target screen optional, or
 * stopped.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Base.PosTicket.Base;
using Alvono.SaleModel;
using QuabeZo.Shared.Models.Orders;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Interfaces
{
    public interface IKitchenScreenService
    {
        Task Process();
        List<Device> GetKitchenScreens();

        int SendOrderToKitchenScreen(KitchenOrderDto posTicketOrder, Device kitchenScreen);
        void ProcessPosTicket(PosTicket ticket);
        void ProcessSale(Sale sale);
        bool MoveOrderToKitchenScreen(Guid saleGuid, List<Guid> saleLineGuids, int oldKitchenScreenId, int? kitchenScreenId = null);
        Task<bool> DisableKitchenScreenWithResend(int id);
        void StopOrders(Guid guid);
    }
}
