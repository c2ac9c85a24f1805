/*
 * Available takes 0 implicitly, and the other statuses are numbered 1 to 4.
 */
namespace Lantetec.Domain.Ticketing;

public enum TimeslotStatus
{
    Available,

    Error = 1,

    Reserved = 2,

    Cancelled = 3,

    PrivateTour = 4
}
