/*
 * Carries the outcome of resolving a flight: a result code, plus the matched flight info only when
 * built by Ok.
 */
using Alvono.Base.PosTicket;

namespace Lantetec.Domain.Flights
{
    public class EnterFlightResult
    {
        public EnterFlightResultCode EnterFlightResultCode { get; set; }
        public PosTicketFlightInfo FlightInfo { get; set; }
        public static EnterFlightResult Ok(PosTicketFlightInfo flightInfo)
        {
            return new EnterFlightResult
            {
                EnterFlightResultCode = EnterFlightResultCode.Ok,
                FlightInfo = flightInfo
            };
        }

        /// <summary>
        /// FlightInfo stays null here, so callers must check the code before reading it.
        /// </summary>
        public static EnterFlightResult Wrong(EnterFlightResultCode code)
        {
            return new EnterFlightResult
            {
                EnterFlightResultCode = code
            };
        }
    }
}
