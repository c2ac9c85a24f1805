/*
 * Reservation states numbered 0 to 7 implicitly, so Reserved is the default value.
 */
namespace Lantetec.Domain.Ticketing;

public enum ReservationInfoStatus
{
    Reserved,

    PossibleToReserve,

    NoCapacity,

    TimeSlotNotExists,

    TimeSlotReserved,

    TimeSlotReservedForDelete,

    TimeSlotCancelled,

    TimeSlotError
}
