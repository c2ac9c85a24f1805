/*
 * Result codes for reserving a POS ticket, where several names are aliases of earlier values.
 */
namespace Alvono.Base.Common.Enums
{
    public enum PosTicketReservationEnum
    {
        Success = 0,
        Reserved = 1,
        NotFound = 2,
        Failed = 3,
        PendingChanges = 4,
        AlreadyReserved = 5,
        ReservationFailed = 6,
        /// <summary>
        /// SaleNotFound and GetFailed are both 2, like NotFound, so a switch cannot list two of
        /// these names as separate cases.
        /// </summary>
        SaleNotFound = NotFound,
        GetFailed = NotFound,
        ReservationGranted = Success,
        ReservationRequestFailed = ReservationFailed
    }
}
