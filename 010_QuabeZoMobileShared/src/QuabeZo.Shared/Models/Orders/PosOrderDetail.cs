/*
 * Repeats PosOrder's fields, adds location id and name, and holds the order's lines; it does not
 * inherit PosOrder, so a change to a shared field must be made in both classes.
 */
using Alvono.Base.Base.Enums;
using System;
using System.Collections.Generic;

namespace QuabeZo.Shared.Models.Orders
{
    public class PosOrderDetail
    {
        public long Id { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal OpenAmount { get; set; }
        public decimal PaidAmount { get; set; }
        public string CustomerName { get; set; }
        public OrderState State { get; set; }
        public DateTime CreatedUtc { get; set; }
        public Guid Guid { get; set; }
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        public string RefundReference { get; set; }
        public Guid LastSaleGuid { get; set; }
        public string OrderNumber { get; set; }
        public string Remark { get; set; }

        //Restaurant Stuff
        public string Room { get; set; }
        public string Table { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new instance can be enumerated or appended to without a
        /// null check, though the setter can still assign null.
        /// </summary>
        public List<PosOrderLine> OrderLines { get; set; } = new List<PosOrderLine>();
    }
}
