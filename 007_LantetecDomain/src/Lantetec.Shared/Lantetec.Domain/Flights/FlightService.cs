/*
 * Turns a scanned boarding card or a typed flight entry into a PosTicketFlightInfo. A scan is
 * decoded by BoardingCardInfo, and its destination must exist in the airport repository, which
 * also supplies the EU flag. Typed input is split into an optional prefix and a number, which are
 * looked up in the flight repository; the matched flight's schedule data is copied over. A failed
 * scan returns null, while typed input always returns an EnterFlightResult whose code tells
 * Invalid, Unknown or Ok.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Alvono.Base.PosTicket;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Flights
{
    public class FlightService
    {
        private readonly IGlobalState _globalState;
        private readonly ILogService _logService;
        private readonly IRepository<Airport> _airportRepository;
        private readonly IRepository<Flight> _flightRepository;

        public FlightService(
            IGlobalState globalState,
            ILogService logService,
            IRepository<Airport> airportRepository,
            IRepository<Flight> flightRepository)
        {
            _globalState = globalState;
            _logService = logService;
            _airportRepository = airportRepository;
            _flightRepository = flightRepository;
        }

        public PosTicketFlightInfo GetFlightInfoFromScan(string data)
        {
            // A new parser per call reads the airport code from the global state, and that code
            // decides which legs count as departing.
            var bc = new BoardingCardInfo(_globalState, _logService);
            if (!bc.ParseBarcodeData(data))
                return null;     // log message is written in BarCodeInfo class

            var flightInfo = new PosTicketFlightInfo();
            flightInfo.Scanned = true;
            flightInfo.Entered = false;
            flightInfo.FlightNumber = bc.FlightNumber;
            flightInfo.FlightPrefix = bc.FlightPrefix;
            flightInfo.DepartureCode = bc.DepartureCode;
            flightInfo.DestinationCode = bc.DestinationCode;
            // For a connection, DestinationCode and FinalDestinationCode both hold the second
            // leg's destination.
            flightInfo.FinalDestinationCode = bc.FinalDestinationCode;

            // An unknown destination discards the whole scan result.
            if (SetDestinationAirport(flightInfo.DestinationCode, flightInfo) == false)
                return null;

            return flightInfo;
        }

        private bool SetDestinationAirport(string destinationCode, PosTicketFlightInfo flightInfo)
        {
            // FirstOrDefault keeps the first airport GetAll returns for that code.
            var airport = _airportRepository.GetAll(a => a.AirportCode == destinationCode).FirstOrDefault();
            if (airport == null)
            {
                _logService.Warning(this, "Unknown airport " + destinationCode);
                return false;
            }

            flightInfo.IsEu = airport.EuIndicator;

            return true;
        }

        /// <summary>
        /// "1234" is looked up by number alone, and "KL 1234" by prefix and number. "KL1234", "KL
        /// 1234" (two spaces, three entries) or an empty string give Invalid. A null value throws
        /// on Trim.
        /// </summary>
        public EnterFlightResult GetFlightInfoFromInput(string value)
        {
            var retval = EnterFlightResult.Wrong(EnterFlightResultCode.Invalid);
            var data = value.Trim();

            var flightInfo = new PosTicketFlightInfo();

            var entries = data.Split(' ');
            if (entries.Length <= 2)
            {
                if (entries.Length == 1)
                {
                    var rFlight = entries[0];
                    var flightNumber = ParseFlightNumber(rFlight);
                    if (flightNumber != null)
                        retval = SelectFlight(f => f.FlightNumber == flightNumber, flightInfo, rFlight, rFlight);
                }
                else
                {
                    var prefix = entries[0].ToUpper();
                    var rFlight = entries[1];
                    // Prefixes that are not two or three characters long leave the result as
                    // Invalid.
                    if (prefix.Length == 3 || prefix.Length == 2)
                    {
                        var flightNumber = ParseFlightNumber(rFlight);
                        if (flightNumber != null)
                            retval = SelectFlight(f => f.FlightNumber == flightNumber && f.FlightPrefix.TrimEnd() == prefix, flightInfo, prefix, rFlight);
                    }
                }
            }
            return retval;
        }

        private EnterFlightResult SelectFlight(Expression<Func<Flight, bool>> condition, PosTicketFlightInfo target, string prefix, string number)
        {
            // A well-formed entry with no matching flight gives Unknown. The partly filled target
            // is then not returned.
            var retval = EnterFlightResult.Wrong(EnterFlightResultCode.Unknown);
            FillFlightInfo(target, prefix, number);
            var flight = _flightRepository.GetAll(condition).FirstOrDefault();
            if (flight != null)
            {
                CopyFlightInfo(flight, target);
                retval = EnterFlightResult.Ok(target);
            }
            return retval;
        }

        /// <summary>
        /// DestinationCode is always overwritten, but Route and the EU flag are copied only while
        /// TransitCode is null or empty.
        /// </summary>
        private static void CopyFlightInfo(Flight source, PosTicketFlightInfo target)
        {
            target.FlightPrefix = source.FlightPrefix;
            target.FlightNumber = source.FlightNumber.ToString();
            target.DestinationCode = source.DestinationCode;
            target.DepartureDate = source.DepartureDate;
            target.DepartureDateTime = source.DepartureDateTime;
            target.Gate = source.Gate;
            target.GateNumber = source.GateNumber;
            target.OperatorPrefix = source.OperatorPrefix;
            target.OperatorNumber = source.OperatorFlightNumber;
            target.Cancelled = source.Cancelled;
            if (string.IsNullOrEmpty(target.TransitCode))
            {
                target.DestinationCode = source.DestinationCode;
                target.Route = source.Route;
                target.IsEu = source.EuIndicator;
            }
        }

        private int? ParseFlightNumber(string number)
        {
            if (!int.TryParse(number, out var rFlightNumber))
                return null;

            // Accepts values up to 9999 and rejects 0, so "0" or "10000" gives null, while "0123"
            // gives 123.
            if (rFlightNumber == 0 || rFlightNumber > 9999)
                return null;

            return rFlightNumber;
        }

        /// <summary>
        /// Marks the info as typed rather than scanned. Today's date is a default that
        /// CopyFlightInfo replaces on a match.
        /// </summary>
        private static void FillFlightInfo(PosTicketFlightInfo flightInfo, string prefix, string number)
        {
            flightInfo.BoardingcardHash = string.Empty;
            flightInfo.Entered = true;
            flightInfo.Scanned = false;
            flightInfo.FlightNumber = number;
            flightInfo.FlightPrefix = prefix;
            flightInfo.DepartureDate = System.DateTime.Today;
        }
    }
}
