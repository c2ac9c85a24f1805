/*
 * Creates a new PosTicket of the given type for a user, filling shift, company, location and
 * device data from the shared global state.
 */
using Alvono.Base.PosTicket.Enums;
using Alvono.Base.PosTicket.Base;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    public static class PosTicketBuilder
    {
        public static PosTicket CreatePosTicket(IGlobalState globalState, TicketTypeEnum type, int userId, string userName, long userNumber)
        {
            // Passes 0 as the second constructor argument. Location.Number must be reachable,
            // because a null Location throws here.
            return new PosTicket(type, 0, globalState.ShiftId, userId, userName, globalState.CompanyId, globalState.LocationId, globalState.DeviceId, globalState.Location.Number, userNumber);
        }
    }
}
