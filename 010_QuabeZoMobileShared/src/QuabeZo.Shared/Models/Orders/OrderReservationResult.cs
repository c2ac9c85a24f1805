using Alvono.Base.Common.Enums;

namespace QuabeZo.Shared.Models.Orders
{
    /// <summary>Whether a parked order could be reserved for this device (PosOrders/{guid}/reserve).</summary>
    public class OrderReservationResult
    {
        public PosTicketReservationEnum ReservationStatus { get; set; }

        /// <summary>The reserved sale, serialized.</summary>
        public string Sale { get; set; }
    }
}
