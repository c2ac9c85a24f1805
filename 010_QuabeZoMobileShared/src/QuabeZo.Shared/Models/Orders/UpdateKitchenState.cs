/*
 * Names one sale line by sale and line Guid, with a kitchen state enum value.
 */
using Alvono.Base.Base.Enums;
using System;

namespace QuabeZo.Shared.Models.Orders
{
    public class UpdateKitchenState
    {
        public Guid SaleGuid { get; set; }
        public Guid SaleLineGuid { get; set; }
        public PosTicketOrderKitchenState KitchenState { get; set; }
    }
}
