/*
 * Stores one order in SQLite: its identities, the serialized sale in OrderData, its state and
 * amounts, and the user, shift and device that created it and last changed it.
 */
using System;
using System.Collections.Generic;
using Alvono.Base.Base.Enums;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class Order
    {
        [PrimaryKey]
        [AutoIncrement]
        public long OrderId { get; set; }

        /// <summary>
        /// A second identity beside OrderId, which SQLite assigns only on insert.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Indexed and nullable, so an order can be found by a POS ticket's guid and can also exist
        /// without one.
        /// </summary>
        [Indexed]
        public Guid? PosTicketGuid { get; set; }

        public string OrderNumber { get; set; }

        public string RefundReference { get; set; }

        public string ExternalId { get; set; }

        /// <summary>
        /// The serialized PosTicketSale of the order.
        /// </summary>
        public string OrderData { get; set; }

        /// <summary>
        /// Indexed so that orders can be queried by state.
        /// </summary>
        [Indexed]
        public OrderState State { get; set; }

        public bool Stopped { get; set; }

        public OrderSource Source { get; set; }

        public DateTime CreateDate { get; set; }

        public int CreatedBy { get; set; }

        public int CreatedInShiftId { get; set; }

        public int DeviceId { get; set; }

        public DateTime? Modified { get; set; }

        public int? ModifiedByUserId { get; set; }

        public int? ModifiedInShiftId { get; set; }

        public int? ModifiedOnDeviceId { get; set; }

        public int? ReservationOnDeviceId { get; set; }

        public int? CustomerId { get; set; }

        public string CustomerEmail { get; set; }

        public string CustomerName { get; set; }

        public bool Exported { get; set; }

        /// <summary>
        /// These three amounts are stored separately. Nothing here keeps OpenAmount equal to
        /// TotalAmount minus PaidAmount, so whoever writes them has to keep them in step.
        /// </summary>
        public decimal TotalAmount { get; set; }

        public decimal PaidAmount { get; set; }

        public decimal OpenAmount { get; set; }

        public int? PriceLineId { get; set; }

        public bool UseVat { get; set; }

        public string TableName { get; set; }

        public int? FloorObjectId { get; set; }

        /// <summary>
        /// Not a column; the lines are read separately and set by the caller.
        /// </summary>
        [Ignore]
        public virtual List<OrderLine> OrderLines { get; set; }
    }
}
