/*
 * Describes a stored order by creation time, remark, amount, first item name, optional room and
 * table, and sale Guid.
 */
using System;

namespace QuabeZo.Shared.Models.Orders
{
    public class ParkedOrderDto
    {
        public DateTime Created { get; set; }
        public string Remark { get; set; }
        public decimal Amount { get; set; }
        public string FirstItemName { get; set; }

        /// <summary>
        /// Nullable, so an order can have no room or table id.
        /// </summary>
        public int? RoomId { get; set; }
        public int? TableId { get; set; }

        public string RoomName { get; set; }
        public string TableName { get; set; }

        public Guid SaleGuid { get; set; }
    }
}
