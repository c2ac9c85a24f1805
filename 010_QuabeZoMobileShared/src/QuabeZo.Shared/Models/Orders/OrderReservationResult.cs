using Alvono.Base.Common.Enums;

namespace QuabeZo.Shared.Models.Orders
{
    public class OrderReservationResult
    {
        public PosTicketReservationEnum ReservationStatus { get; set; }

        /// <summary>The reserved sale, serialized.</summary>
        public string Sale { get; set; }
    }
}
