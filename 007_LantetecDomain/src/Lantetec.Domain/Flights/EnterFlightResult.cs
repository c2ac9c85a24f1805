namespace Lantetec.Domain.Flights
{
    public enum EnterFlightResultCode
    {
        /// <summary>
        /// Request is OK
        /// </summary>
        Ok = 0,
        /// <summary>
        /// Invalid request
        /// </summary>
        Invalid = 1,
        /// <summary>
        /// Unknown error, make a retry and see if it works
        /// </summary>
        Unknown = 2,
        /// <summary>
        /// Aliases share the underlying values, so Success equals Ok and a switch cannot list both;
        /// ToString may print either name.
        /// </summary>
        Success = Ok, // as the self-checkout's idle page names them
        FlightNumberIncorrectFormat = Invalid
    }
}
