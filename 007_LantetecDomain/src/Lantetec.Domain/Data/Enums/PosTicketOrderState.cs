/*
 * Five ticket order states numbered 0 to 4; OnHold is 0, so an unset state reads as OnHold.
 */
namespace Lantetec.Domain.Data.Enums {
    public enum PosTicketOrderState {
        OnHold,
        Paid,
        Closed,
        Refunded,
        Stopped
    }
}
