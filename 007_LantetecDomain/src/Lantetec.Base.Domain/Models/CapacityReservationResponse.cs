/*
 * Reports whether a capacity reservation succeeded; Failure leaves ReservationId at its default of
 * zero, so check IsSuccess before reading it.
 */
namespace Lantetec.Domain.Models
{
    public class CapacityReservationResponse
    {
        public int ReservationId { get; set; }
        public bool IsSuccess { get; set; }

        public static CapacityReservationResponse Success(int reservationId)
        {
            return new CapacityReservationResponse { IsSuccess = true, ReservationId = reservationId };
        }

        public static CapacityReservationResponse Failure()
        {
            return new CapacityReservationResponse { IsSuccess = false };
        }
    }
}
