/*
 * Manages local orders built from POS tickets, with ShouldCreateOrder declared beside Create to
 * decide whether an order applies. Orders are then fetched by Guid, kitchen screen or kitchen
 * state, and their kitchen screen id and state are updated by line Guid. GetChangedOnKitchenScreen
 * and ClearKitchenStateChangedFlag are declared as a pair for reading changed orders and clearing
 * each flag.
 */
using System;
using System.Collections.Generic;
using Alvono.Base.Base.Enums;
using Alvono.Base.PosTicket.Base;
using QuabeZo.Shared.Models.Orders;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Interfaces
{
    public interface ILocalOrderService
    {
        Order Create(PosTicket posTicket);
        bool ShouldCreateOrder(PosTicket posTicket);
        Order GetByGuid(Guid guid);
        void UpdateKitchenScreenId(List<Guid> orderLineGuids, int kitchenScreenId);
        void UpdateKitchenState(Guid orderLineGuid, PosTicketOrderKitchenState state);

        List<Order> GetNotFinishedByKitchenScreen(int kitchenScreenId);
        KitchenOrderDto MapOrderToKitchenOrderDto(Order o);
        List<string> GetOnHoldSales();
        OrderReservationResult ReserveOrderForRestore(Guid guid, int deviceId);

        List<Order> GetNotFinishedOnKitchenScreen();
        List<Order> GetByKitchenState(PosTicketOrderKitchenState state);

        List<Order> GetChangedOnKitchenScreen();
        void ClearKitchenStateChangedFlag(Guid guid);
    }
}
