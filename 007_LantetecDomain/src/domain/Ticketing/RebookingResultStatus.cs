/*
 * Rebooking outcomes numbered 0 to 2, with Success as the default zero.
 */
namespace Lantetec.Domain.Ticketing;

public enum RebookingResultStatus
{
    Success,

    BookingNotFound,

    NotRebookable
}
