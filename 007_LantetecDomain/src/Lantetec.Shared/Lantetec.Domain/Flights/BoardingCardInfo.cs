/*
 * Decodes boarding-card barcode text into flight details, judged against the airport code given at
 * construction. ParseBarcodeData accepts two fixed-layout formats. Text starting with 'M' is split
 * into one or more legs, which CompleteBoardingcardInfo classifies against the airport (departing,
 * arriving, transfer or transit) before copying the chosen leg into the flat fields. Text starting
 * with 'S' is read straight into those fields and produces no legs. ParseData reads a separate
 * '%W'-delimited format into the same fields and adds gate and frequent-flyer text. All results
 * live in the instance's own state, so read them only after a parse call returns true.
 */
using System;
using System.Collections.Generic;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Flights
{
    /// <summary>
    /// Parses boardingcards to (multiple) flights
    /// </summary>
    public class BoardingCardInfo
    {
        #region Fields

        /// <summary>
        /// Airport code that every leg comparison uses. If no leg matches it, IsDepartureValid
        /// stays false and the first leg's details are used.
        /// </summary>
        private string MyAirportCode;

        public enum BarcodeTypes
        {
            Magnetic,
            Paper,
            Mobile
        }
        /// <summary>
        /// The 'M' path sets this to Paper and the 'S' path sets it to Mobile. Clear does not reset
        /// it, and ParseData never sets it.
        /// </summary>
        public BarcodeTypes BarcodeType;

        private string name;
        private string departureCode;
        private string destinationCode;
        private string flightPrefix;
        private string flightNumber;
        private string gate;
        /// <summary>
        /// Only ParseData fills gate and gateNumber. After the barcode parsers they keep the values
        /// Clear gave them.
        /// </summary>
        private int gateNumber;
        /// <summary>
        /// Becomes true only in ParseData, and only when frequent-flyer text with no spaces is
        /// found. fdInfo then holds that text.
        /// </summary>
        private bool hasFD;
        private string fdInfo;
        private string seat;
        public enum PassengerClasses
        {
            ClassUnknown,
            Economy,
            Business,
            First
        };
        /// <summary>
        /// Filled from a leg's compartment letter through GetCompartment. It stays ClassUnknown for
        /// 'S' data, which reads no compartment.
        /// </summary>
        private PassengerClasses passengerClass;
        /// <summary>
        /// Nullable because GetJuliandDate returns null for an unusable day number. The 'S' path
        /// stores that null without rejecting the card.
        /// </summary>
        private DateTime? departureDate;

        public bool IgnoreSecondFromLeg = false;

        private readonly ILogService _logService;

        #endregion

        #region FlightInfoProperties

        /// <summary>
        /// True when some leg departs from MyAirportCode and the route does not end there. It is
        /// forced to false for arriving passengers.
        /// </summary>
        public bool IsDepartureValid { get; internal set; }
        public bool IsArrivingPassenger { get; internal set; }
        /// <summary>
        /// Set when legs precede the departure from this airport and one of them lands here.
        /// TransferLeg then points at that leg.
        /// </summary>
        public bool IsAirportTransferPassenger { get; internal set; }

        /// <summary>
        /// Destination of the chosen leg, or of the second leg when two departing legs connect.
        /// </summary>
        public string FinalDestinationCode { get; internal set; }
        /// <summary>
        /// Space-separated airport codes, e.g. "LHR AMS JFK". FromAirportRoute holds only the part
        /// that starts at this airport.
        /// </summary>
        public string Fullroute { get; internal set; }
        public string FromAirportRoute { get; internal set; }
        public string FrequentFlyerDesignator { get; internal set; }
        public string FrequentFlyerNumber { get; internal set; }

        /// <summary>
        /// Set only by SetConnectingBoardingcardInfo, to the airport where the first two legs from
        /// here meet.
        /// </summary>
        public string TransitAirportCode { get; internal set; }
        public bool IsTransitPassenger { get; internal set; }
        /// <summary>
        /// Written only after a successful ParseBarcodeData, from the trimmed input text.
        /// </summary>
        public string BarcodeHash { get; set; }

        public string BarcodeMD5 { get; set; }

        #endregion

        #region Barcode properties

        /// <summary>
        /// Departure DayOfYear, lead with zero's
        /// </summary>
        public string JulianDateCode { get; private set; }

        /// <summary>
        /// Passenger status
        /// </summary>
        public string PassengerStatus { get; private set; }

        /// <summary>
        /// CheckedIn indication
        /// </summary>
        public string CheckinSeqNumber { get; private set; }

        /// <summary>
        /// Booking Code
        /// </summary>
        public string BookingCode { get; private set; }

        #endregion

        /// <summary>
        /// Takes the airport code from the global state and hands it to the other constructor.
        /// </summary>
        public BoardingCardInfo(IGlobalState globalState, ILogService logService) : this(globalState.AirportCode, logService)
        {}

        /// <summary>
        /// Field initializers run before this body, so the leg lists already exist when Clear
        /// empties them.
        /// </summary>
        public BoardingCardInfo(string DepartureAirportCode, ILogService logService)
        {
            _logService = logService;

            MyAirportCode = DepartureAirportCode;
            Clear();
        }

        /// <summary>
        /// Every leg read from 'M' data, in barcode order. LegsFromAirport is the sub-sequence
        /// starting at the first leg that departs here and stopping before any later leg that lands
        /// here again.
        /// </summary>
        public List<BoardingcardLeg> Legs = new List<BoardingcardLeg>();
        public List<BoardingcardLeg> LegsFromAirport = new List<BoardingcardLeg>();

        /// <summary>
        /// Resets the parse results so one instance can be reused. It does not reset BarcodeType,
        /// TransferLeg, BarcodeHash, JulianDateCode, PassengerStatus or CheckinSeqNumber, which
        /// keep their previous values.
        /// </summary>
        public void Clear()
        {
            destinationCode = departureCode = name = BookingCode = String.Empty;
            flightPrefix = "";
            flightNumber = "";
            hasFD = false;
            fdInfo = "";
            gateNumber = 0;
            seat = "";
            gate = "";
            gateNumber = 0;
            passengerClass = PassengerClasses.ClassUnknown;
            // One leg until an 'M' barcode supplies its count.
            Flights = 1;
            Is2D = false;
            departureDate = null;
            FromAirportRoute = Fullroute = String.Empty;
            IsDepartureValid = false;
            IsArrivingPassenger = false;
            IsAirportTransferPassenger = false;
            IsTransitPassenger = false;
            TransitAirportCode = String.Empty;
            Legs.Clear();
            LegsFromAirport.Clear();
            FinalDestinationCode = String.Empty;
        }

        /// <summary>
        /// The first character picks the format. The minimum lengths cover each format's fixed
        /// fields: 58 reaches index 57 of the 'M' layout, and 105 reaches the destination code at
        /// 102-104 of the 'S' layout. Null, empty or other leading characters give false with the
        /// instance cleared.
        /// </summary>
        public bool ParseBarcodeData(string Data)
        {
            Clear();

            if (string.IsNullOrEmpty(Data))
                return false;

            if (Data[0] != 'M' && Data[0] != 'S')
                return false;

            if (Data[0] == 'M' && Data.Length < 58)
                return false;

            if (Data[0] == 'S' && Data.Length < 105)
                return false;

            bool retval = false;
            // Set before the format-specific parse, so it stays true even when that parse fails.
            Is2D = true;
            if (Data[0] == 'M')
                retval = this.ProcessMType(Data);
            else
                retval = this.ProcessSType(Data);

            if (retval)
            {
                // The hash is computed only on success, so a failed parse leaves the previous
                // BarcodeHash in place.
                BarcodeHash = Utils.Encryption.HashBoardingcard(Data.Trim());
            }
            return retval;
        }

        /// <summary>
        /// Reads fixed positions. A bad hex length, text too short, an invalid date or empty leg-0
        /// fields all throw into the catch below, which logs the error and returns false.
        /// </summary>
        private bool ProcessMType(string Data)
        {
            try
            {
                int nFlights = 1;
                int nData = 0;
                // The single character at index 1 is the leg count. A non-digit leaves 0 from
                // TryParse, which is then raised to 1.
                Int32.TryParse(Data.Substring(1, 1), out nFlights);

                if (nFlights < 1)
                    nFlights = 1;

                // Number of legs in the barcode
                this.Flights = nFlights;

                // Name of passenger.  This is always the name
                // of the primary passenger, even if there are more
                // than one legs in the BCBP data.
                name = Data.Substring(2, 20).Trim();

                // BookingCode for flight, not really required
                BookingCode = Data.Substring(23, 7);

                // Fixed layout read here: leg 0's codes at 30-42, day of year at 44-46,
                // compartment at 47, seat at 48-51, check-in sequence at 52-56 and status at 57.
                seat = Data.Substring(48, 4).Trim();
                CheckinSeqNumber = Data.Substring(52, 5).Trim();
                PassengerStatus = Data.Substring(57, 1);

                // Process leg0, every BCBP data has at least one leg
                int nLeg0Start = 30;

                string DepartureCode = Data.Substring(nLeg0Start, 3).Trim();
                string ArrivalCode = Data.Substring(nLeg0Start + 3, 3).Trim();
                string OperatingCarrierCode = Data.Substring(nLeg0Start + 6, 3).Trim();
                string FlightNumber = Data.Substring(nLeg0Start + 9, 4).Trim();
                JulianDateCode = Data.Substring(44, 3);
                // A day outside 1..366 yields null. The exception is caught in this same method,
                // so the card is rejected.
                DateTime? jDepartureTime = GetJuliandDate(JulianDateCode);
                if (jDepartureTime == null)
                    throw new ApplicationException("Error in boardingcard: invalid departure date");
                string PassengerClass = Data.Substring(47, 1);
                PassengerClasses pc = GetCompartment(PassengerClass);

                // Only leg 0's codes are required to be non-empty. Additional legs are accepted
                // without this check.
                if (DepartureCode.Length == 0
                    || ArrivalCode.Length == 0
                    || OperatingCarrierCode.Length == 0
                    || FlightNumber.Length == 0)
                {
                    throw new ApplicationException(String.Format("Invalid boardingcard data {0}", Utils.BarcodeEncryption.EncryptForLog(Data)));
                }

                // Create and store a BoardingcardLeg instance
                BoardingcardLeg leg = new BoardingcardLeg(OperatingCarrierCode, FlightNumber, DepartureCode, ArrivalCode, jDepartureTime.Value, pc);

                // Two hex digits at 58-59 give the length of leg 0's variable section, e.g. "4A"
                // is 74. That value is also added to every offset when locating the next legs.
                nData = Convert.ToInt32(Data.Substring(58, 2), 16);
                // Frequent-flyer fields are read only when the variable length is at least 0x47
                // (71) and the text has at least 127 characters. That is exactly enough for
                // Substring(111, 16).
                if (nData >= 0x47 && Data.Length > 126)
                {
                    // Frequent flyer details provided
                    // Frequent flyer designator and number are a part of
                    // 'Airline numeric code' and 'Document serial number'
                    // See Section 2.1.7 of BCBP IATA document (June 2008)
                    string ffd_carrier = Data.Substring(108, 3).Trim();
                    string ffd_number = Data.Substring(111, 16).Trim();
                    leg.SetFrequentFlyerDetails(ffd_carrier, ffd_number);
                }

                Legs.Add(leg);

                // Process additional legs in the BCBP data si any
                if (nFlights > 1)
                {
                    // Each next leg starts at nLastLegStart + 2 + nData. Example: with nData 24
                    // the first extra leg starts at 84. If that leg consumes 80, nLastLegStart
                    // becomes 138 and the next leg starts at 164.
                    int nLastLegStart = 58;
                    int nLegLen = 0;
                    for (int i = 1; i < nFlights; ++i)
                    {
                        try
                        {
                            // A start offset past the end throws here and is caught below, and a
                            // null from ParseLegData also stops the loop. Either way the legs read
                            // so far are kept, while Flights still holds the count from the
                            // barcode.
                            leg = ParseLegData(Data.Substring(nLastLegStart + 2 + nData), out nLegLen);
                            if (leg == null)
                                break;

                            Legs.Add(leg);
                            nLastLegStart = nLastLegStart + nLegLen;
                        }
                        catch
                        {
                            break;  // Ignore invalid additional legs
                        }
                    }
                }

                BarcodeType = BarcodeTypes.Paper;

                // Needs at least one entry in Legs, which leg 0 guarantees at this point.
                CompleteBoardingcardInfo();

                return true;
            }
            catch(Exception ex)
            {
                _logService.Exception(this, ex);
            }
            return false;
        }

        /// <summary>
        /// Walks the legs to build the routes and split out the legs from this airport, then picks
        /// which leg fills the flat fields. Example at AMS with legs LHR→AMS and AMS→JFK: Fullroute
        /// becomes "LHR AMS JFK" and FromAirportRoute "AMS JFK". The passenger is marked as a
        /// transfer with TransferLeg LHR→AMS, and AMS→JFK is copied.
        /// </summary>
        private void CompleteBoardingcardInfo()
        {
            bool isDepartureSet = false;
            string lastDestination = string.Empty;
            Fullroute = Legs[0].DepartureAirportCode;
            // sort out which legs are departing from this airport and the the route to the airport from an other one
            foreach (var leg in Legs)
            {
                // Once the departure here has been seen, a leg landing here again ends the walk.
                // At AMS, legs AMS→LHR and LHR→AMS give Fullroute "AMS LHR" and lastDestination
                // LHR, so the passenger is not treated as arriving.
                if (isDepartureSet && leg.DestinationAirportCode == MyAirportCode)
                    break;
                Fullroute += " " + leg.DestinationAirportCode;
                lastDestination = leg.DestinationAirportCode;
                if (leg.DepartureAirportCode == MyAirportCode)
                {
                    FromAirportRoute = leg.DepartureAirportCode;
                    isDepartureSet = true;
                }
                if (isDepartureSet)
                {
                    LegsFromAirport.Add(leg);
                    FromAirportRoute += " " + leg.DestinationAirportCode;
                }
            }

            // is this an arriving passenger?
            if (lastDestination == MyAirportCode)
            {
                IsArrivingPassenger = true;
                IsDepartureValid = false;
                SetBoardingcardInfoOnArrival();
                return;
            }

            // handle all good ones
            IsDepartureValid = isDepartureSet;
            // A single leg is copied whether or not it departs from this airport.
            if (Legs.Count == 1)
            {
                SetBoardingcardInfo(Legs[0]);
                return;
            }

            if (IsDepartureValid)
            {
                // Some legs in Legs are not departing legs. This happens when legs precede the
                // departure here or when the walk stopped at a return leg.
                if (LegsFromAirport.Count != Legs.Count)
                {
                    IsAirportTransferPassenger = true;
                    foreach (var leg in Legs)
                    {
                        if (leg.DestinationAirportCode == MyAirportCode)
                        {
                            TransferLeg = leg;
                            break;
                        }
                    }
                    // No leg lands here, e.g. legs LHR→CDG and AMS→JFK at AMS, so the transfer
                    // flag is dropped again.
                    if (TransferLeg == null)
                    {
                        IsAirportTransferPassenger = false;
                    }
                }
                // single airport only
                if (LegsFromAirport.Count == 1)
                {
                    SetBoardingcardInfo(LegsFromAirport[0]);
                    return;
                }
                // The first two departing legs connect, e.g. AMS→CDG then CDG→NCE. This gives
                // transit via CDG with destination NCE. Otherwise only the first departing leg is
                // used.
                if (LegsFromAirport[0].DestinationAirportCode == LegsFromAirport[1].DepartureAirportCode)
                {
                    // connection! 2 or more Cpn's on one BP --> transit or transfer passenger
                    SetConnectingBoardingcardInfo(LegsFromAirport[0], LegsFromAirport[1]);
                    return;
                }
                SetBoardingcardInfo(LegsFromAirport[0]);
                return;
            }
            // no or bad from leg, we set from leg 0
            SetBoardingcardInfo(Legs[0]);
        }

        /// <summary>
        /// Uses the last entry of Legs as the leg arriving here and copies it into the flat fields.
        /// </summary>
        private void SetBoardingcardInfoOnArrival()
        {
            var leg = Legs[Legs.Count - 1];   // get last leg, arriving at the airport
            departureCode = leg.DepartureAirportCode;
            FinalDestinationCode = destinationCode = leg.DestinationAirportCode;
            flightNumber = leg.FlightNumber;
            flightPrefix = leg.FlightPrefix;
            departureDate = leg.DepartureTime;
            passengerClass = leg.PassengerClass;
            FrequentFlyerDesignator = leg.FrequentFlyerDesignator;
            FrequentFlyerNumber = leg.FrequentFlyerNumber;
        }

        public BoardingcardLeg TransferLeg { get; internal set; }

        /// <summary>
        /// Copies one leg into the flat fields. It does not touch IsTransitPassenger or
        /// TransitAirportCode.
        /// </summary>
        public void SetBoardingcardInfo(BoardingcardLeg leg)
        {
            departureCode = leg.DepartureAirportCode;
            FinalDestinationCode = destinationCode = leg.DestinationAirportCode;
            flightNumber = leg.FlightNumber;
            flightPrefix = leg.FlightPrefix;
            departureDate = leg.DepartureTime;
            passengerClass = leg.PassengerClass;
            FrequentFlyerDesignator = leg.FrequentFlyerDesignator;
            FrequentFlyerNumber = leg.FrequentFlyerNumber;
        }

        /// <summary>
        /// Origin, flight, date and class come from the first leg, and the destination from the
        /// second. The frequent-flyer details come from the first leg unless its designator is
        /// empty, in which case the second leg's are used.
        /// </summary>
        public void SetConnectingBoardingcardInfo(BoardingcardLeg leg, BoardingcardLeg leg2)
        {
            IsTransitPassenger = true;
            departureCode = leg.DepartureAirportCode;
            FinalDestinationCode = destinationCode = leg2.DestinationAirportCode;
            flightNumber = leg.FlightNumber;
            flightPrefix = leg.FlightPrefix;
            departureDate = leg.DepartureTime;
            passengerClass = leg.PassengerClass;
            TransitAirportCode = leg.DestinationAirportCode;

            if (!String.IsNullOrEmpty(leg.FrequentFlyerDesignator))
            {
                FrequentFlyerDesignator = leg.FrequentFlyerDesignator;
                FrequentFlyerNumber = leg.FrequentFlyerNumber;
            }
            else
            {
                FrequentFlyerDesignator = leg2.FrequentFlyerDesignator;
                FrequentFlyerNumber = leg2.FrequentFlyerNumber;
            }
        }

        /// <summary>
        /// Turns a three-character day of year into a date in the current year, next year or last
        /// year. Day 44 gives 1 January plus 43 days. Days 1-31 read in December go to next year.
        /// Days 336-366 read in January go to last year, so day 340 lands on 6 December in a
        /// non-leap year. Day 366 in a non-leap year rolls to 1 January of the following year.
        /// Anything else non-numeric or outside 1..366 gives null.
        /// </summary>
        private DateTime? GetJuliandDate(string day)
        {
            DateTime? departureTime = null;
            int nDay = 0;
            if (Int32.TryParse(day.Trim(), out nDay) && nDay > 0 && nDay < 367)
            {
                DateTime now = DateTime.Today;
                if (now.Month == 12 && nDay < 32)
                {
                    // Crossing year boundary but on the Dep Date in new year
                    now = DateTime.Now;
                    DateTime jan = new DateTime(now.Year + 1, 1, 1);
                    departureTime = jan.AddDays(nDay - 1);
                }
                else
                {
                    now = DateTime.Today;
                    if (now.Month == 1 && nDay > 335)
                    {
                        // Crossing year boundary, but departure was on the old year
                        now = DateTime.Now;
                        DateTime jan = new DateTime(now.Year - 1, 1, 1);
                        departureTime = jan.AddDays(nDay - 1);
                    }
                    else
                    {
                        // Normal processing
                        now = DateTime.Now;
                        DateTime jan = new DateTime(now.Year, 1, 1);
                        departureTime = jan.AddDays(nDay - 1);
                    }
                }
            }
            return departureTime;
        }

        private PassengerClasses GetCompartment(string Compartment)
        {
            if ("RPFA".IndexOf(Compartment) != -1)
            {
                return PassengerClasses.First;
            }
            else if ("JCDIZ".IndexOf(Compartment) != -1)
            {
                return PassengerClasses.Business;
            }
            return PassengerClasses.Economy;
        }

        /// <summary>
        /// Applies the same letter mapping as GetCompartment, but writes the result into the given
        /// instance's passengerClass.
        /// </summary>
        private void SetCompartment(BoardingCardInfo bc, string Compartment)
        {
            if ("RPFA".IndexOf(Compartment) != -1)
            {
                bc.passengerClass = PassengerClasses.First;
            }
            else if ("JCDIZ".IndexOf(Compartment) != -1)
            {
                bc.passengerClass = PassengerClasses.Business;
            }
            else
            {
                bc.passengerClass = PassengerClasses.Economy;
            }
        }

        /// <summary>
        /// Data starts at an additional leg. Codes are at 7-19, the day of year at 21-23, the
        /// compartment at 24 and the two hex digits of the variable length at 35-36. BytesConsumed
        /// is 37 plus that length, so "2B" (43) consumes 80. Any exception is logged and gives null
        /// with BytesConsumed 0.
        /// </summary>
        private BoardingcardLeg ParseLegData(string Data, out int BytesConsumed)
        {
            BytesConsumed = 0;

            try
            {
                // Details for subsequent legs
                string DepartureCode = Data.Substring(7, 3).Trim();
                string ArrivalCode = Data.Substring(10, 3).Trim();
                string OperatingCarrierCode = Data.Substring(13, 3).Trim();
                string FlightNumber = Data.Substring(16, 4).Trim();
                DateTime? jDepartureTime = GetJuliandDate(Data.Substring(21, 3));
                if (jDepartureTime == null)
                    throw new ApplicationException("Cannot process leg, invalid date");
                string PassengerClass = Data.Substring(24, 1);
                PassengerClasses pc = GetCompartment(PassengerClass);

                int nVarsiz = Convert.ToInt32(Data.Substring(35, 2), 16);

                BoardingcardLeg leg = new BoardingcardLeg(OperatingCarrierCode, FlightNumber, DepartureCode, ArrivalCode, jDepartureTime.Value, pc);

                // Frequent-flyer fields are read only when the variable length is exactly 43. They
                // need 76 characters from the leg start; shorter text throws and the whole leg is
                // dropped.
                if (nVarsiz == 43)
                {
                    // Process frequent flyer details
                    string ffd_carrier = Data.Substring(57, 3).Trim();
                    string ffd_number = Data.Substring(60, 16).Trim();
                    leg.SetFrequentFlyerDetails(ffd_carrier, ffd_number);
                }

                BytesConsumed = 37 + nVarsiz;
                return leg;
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex, message: "Cannot parse leg " + Lantetec.Domain.Utils.BarcodeEncryption.EncryptForLog(Data));
            }
            return null;
        }

        /// <summary>
        /// Copies only the airport codes and flight identity. The date, class, legs and flags are
        /// left unchanged, and the other instance's private fields are read directly.
        /// </summary>
        public void CopyFlightInfo(BoardingCardInfo bc)
        {
            departureCode = bc.departureCode;
            destinationCode = bc.destinationCode;
            flightNumber = bc.flightNumber;
            flightPrefix = bc.flightPrefix;
        }

        /// <summary>
        /// Needs no bounds handling because ParseBarcodeData already required 105 characters, and
        /// the highest field read here ends at index 104. The date is not validated, and Legs and
        /// FinalDestinationCode stay empty.
        /// </summary>
        private bool ProcessSType(string Data)
        {
            name = Data.Substring(1, 20).Trim();
            departureCode = Data.Substring(99, 3).Trim();  // 81-83
            destinationCode = Data.Substring(102, 3).Trim(); // 84-86
            flightPrefix = Data.Substring(55, 3).Trim();
            flightNumber = Data.Substring(58, 4).Trim();
            seat = Data.Substring(70, 3).Trim();

            // Get departure date
            // Day of the year
            string flightDate = Data.Substring(63, 3);
            departureDate = GetJuliandDate(flightDate);

            if (departureCode.Length == 0
                || destinationCode.Length == 0
                || flightPrefix.Length == 0
                || flightNumber.Length == 0)
            {
                _logService.Error(this, "Invalid barcode data " + Lantetec.Domain.Utils.BarcodeEncryption.EncryptForLog(Data));
                return false;
            }

            BarcodeType = BarcodeTypes.Mobile;
            return true;
        }

        #region PublicProperties

        public PassengerClasses PassengerClass => passengerClass;
        /// <summary>
        /// Leg count from the 'M' barcode, otherwise 1 after Clear.
        /// </summary>
        public int Flights { get; internal set; }
        /// <summary>
        /// True once ParseBarcodeData has passed its prefix and length checks, even if the format
        /// parse then fails.
        /// </summary>
        public bool Is2D { get; internal set; }

        [Obsolete("Use Legs and LegsFromAirport properties indeed")]
        public BoardingCardInfo SecondFlight => null;

        #endregion

        /// <summary>
        /// Requires 60 characters. The five-character flight number at 12-16 must parse as a
        /// non-zero integer, so "00000" or blank text returns false.
        /// </summary>
        private bool ProcessOtherMSR220(string Data)
        {
            if (Data.Length < 60)
                return false;

            departureCode = Data.Substring(3, 3).Trim();
            destinationCode = Data.Substring(6, 3).Trim();
            flightPrefix = Data.Substring(9, 3).Trim();
            flightNumber = Data.Substring(12, 5).Trim();
            name = Data.Substring(30, 20).Trim();
            seat = Data.Substring(23, 3).Trim();

            try
            {
                if (int.Parse(flightNumber) == 0)
                {
                    _logService.Error(this, "Flightnumber invalid");
                    return false;
                }
            }
            catch
            {
                _logService.Error(this, "Flightnumber could not be parsed");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Example output is "BoardingcardInfo KL1234" followed by the date as ddMMyyyy. A null
        /// date prints nothing after the space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("BoardingcardInfo {0}{1} {2:ddMMyyyy}", FlightPrefix, FlightNumber, DepartureDate);
        }

        public string Name
        {
            get { return name; }
        }
        /// <summary>
        /// Departure iataCode
        /// </summary>
        public string DepartureCode { 
            get { return departureCode; }
            set
            {
                departureCode = value;
            }
        }
        public DateTime? DepartureDate
        {
            get { return departureDate; }
        }
        public string DestinationCode
        {
            get { return destinationCode; }
        }
        public string FlightPrefix
        {
            get { return flightPrefix; }
        }
        public string FlightNumber
        {
            get { return flightNumber; }
        }
        public string Gate
        {
            get
            {
                return gate;
            }
        }
        public int GateNumber
        {
            get
            {
                return gateNumber;
            }
        }
        public bool HasFD
        {
            get
            {
                return hasFD;
            }
        }
        public string FDInfo
        {
            get
            {
                return fdInfo;
            }
        }
        public string Seat
        {
            get
            {
                return seat;
            }
        }
        /// <summary>
        /// Reads a 61-character block that starts with "%W" and ends before a '?', and requires the
        /// codes and name to be non-empty. It then optionally reads frequent-flyer text and
        /// searches later blocks for a gate. Unlike ParseBarcodeData it does not call Clear, so any
        /// field it does not reach keeps its earlier value.
        /// </summary>
        public bool ParseData(string Data)
        {
            try
            {
                // Find start of %W sequence
                int n = Data.IndexOf("%W");
                // The block must start within the first four characters.
                if (n == -1 || n > 3)
                    return false;

                // Find end of 62 chars sequence. Expected ? is at index n+61
                int nQPos = Data.IndexOf("?", n);
                // The first '?' after the start must lie exactly 61 characters past it, so the
                // block is read without the '?'.
                if (nQPos - n != 61)
                {
                    return false;
                }

                string BarcodeInfo = Data.Substring(n, nQPos - n);

                // Process data
                departureCode = BarcodeInfo.Substring(2, 3).Trim();
                destinationCode = BarcodeInfo.Substring(5, 3).Trim();
                flightPrefix = BarcodeInfo.Substring(8, 3).Trim();
                flightNumber = BarcodeInfo.Substring(11, 5).Trim();
                // The gate is read from 16-17. The letters M, Y or C clear it; otherwise a number
                // is read from 18-20 with int.Parse, and non-numeric text throws into the outer
                // catch, which returns false.
                gate = BarcodeInfo.Substring(16, 2).Trim();

                // Check for M(ove), Y (Gate open) or C(losed)
                if (gate == "M" || gate == "Y" || gate == "C")
                {
                    // Not a valid boarding gate
                    gate = "";
                }
                else
                {
                    if (BarcodeInfo.Substring(18, 3).Trim() != "")
                        gateNumber = int.Parse(BarcodeInfo.Substring(18, 3));
                }

                // The seat is kept untrimmed, four characters long.
                seat = BarcodeInfo.Substring(22, 4);
                name = BarcodeInfo.Substring(29, 30).Trim();

                if (flightPrefix.Length == 0 || flightNumber.Length == 0)
                    return false;
                if (departureCode.Length == 0 || destinationCode.Length == 0)
                    return false;
                if (name == "")
                    return false;

                // Start of next sequence of 62 characters, if any
                n = nQPos + 1;
                // Text that ends right after the first '?' returns false even though the block
                // itself was valid.
                if (n >= Data.Length)
                    return false;

                // Skip tilde if any
                n = Data.IndexOf("~", n);
                if (n > 1)
                    n = Data.IndexOf("~", n + 1);
                if (n > 1)
                    n = Data.IndexOf("~", n + 1);

                // Fewer than 124 characters remaining returns true, since the four codes were
                // already checked as non-empty.
                if (Data.Length - n < 124)
                {
                    if (destinationCode != ""
                        && departureCode != ""
                        && flightPrefix != ""
                        && flightNumber != "")
                    {
                        return true;
                    }
                    else
                        return false;
                }

                BarcodeInfo = Data.Substring(n, 62);

                // Check for frequent flyer data
                if (n > 1)
                {
                    // Frequent-flyer text is accepted only when the next '?' is 41 or 62
                    // characters on. The first two characters are skipped, so 41 leaves 39
                    // characters before trimming.
                    nQPos = Data.IndexOf("?", n);
                    // We expect either 41 or 62 chars of FD info before the question mark
                    if ((nQPos - n) == 41 || (nQPos - n) == 62)
                    {
                        fdInfo = Data.Substring(n + 2, (nQPos - n) - 2).Trim();
                        // Only FD info without spaces is accepted
                        if (fdInfo != "" && fdInfo.IndexOf(" ", 0) < 0)
                        {
                            hasFD = true;
                        }
                    }
                }

                // The search starts at n itself, so a '~' at n counts.
                n = Data.IndexOf("~", n);
                if (n == -1)     // Done, no more info
                    return true;

                if (n > 1)
                {
                    // Search for 2nd cpn most three times
                    for (int i = 0; i < 3 && n > 0; n = Data.IndexOf("%W", n + 1), ++i)
                    {
                        // Upper-casing lets lower-case gate letters match the A-H test.
                        BarcodeInfo = Data.Substring(n, 62).ToUpper();
                        if (BarcodeInfo.Length == 62)
                        {
                            if (BarcodeInfo.Substring(0, 2) == "%W")
                            {
                                string sGateInfo = BarcodeInfo.Substring(31, 3).Trim();
                                if (sGateInfo.Length == 3)
                                {
                                    try
                                    {
                                        int val = int.Parse(sGateInfo.Substring(1, 2));
                                        if (val != 0)
                                        {
                                            sGateInfo = sGateInfo.Substring(0, 1);
                                            if (sGateInfo.IndexOfAny("ABCDEFGH".ToCharArray()) == 0)
                                            {
                                                gate = sGateInfo;
                                                gateNumber = val;
                                                break;
                                            }
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }

                // A missing gate only produces a warning; the card is still accepted.
                if (Gate == "")
                {
                    _logService.Warning(this, "No gate info found");
                }

                try
                {
                    // The flight number must parse as a non-zero integer, so "0000" or letters
                    // give false.
                    if (int.Parse(flightNumber) == 0)
                    {
                        _logService.Warning(this, "Flightnumber invalid");
                        return false;
                    }
                }
                catch
                {
                    _logService.Warning(this, "Flightnumber could not be parsed");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                 _logService.Exception(this, ex, message: "Invalid boardingcard data");
            }
            return false;
        }
    }

    /// <summary>
    /// Holds one leg's values. The frequent-flyer fields are empty strings rather than null until
    /// SetFrequentFlyerDetails runs.
    /// </summary>
    public class BoardingcardLeg
    {
        public string FlightPrefix { get; internal set; }
        public string FlightNumber { get; internal set; }
        public string DepartureAirportCode { get; internal set; }
        public string DestinationAirportCode { get; internal set; }
        public DateTime DepartureTime { get; internal set; }
        public string FrequentFlyerDesignator { get; internal set; }
        public string FrequentFlyerNumber { get; internal set; }
        public BoardingCardInfo.PassengerClasses PassengerClass { get; internal set; }

        /// <summary>
        /// Callers pass the carrier code first; ProcessMType and ParseLegData supply the operating
        /// carrier as FlightPrefix.
        /// </summary>
        public BoardingcardLeg(string FlightPrefix,
                            string FlightNumber,
                            string DepartureAirportCode,
                            string DestinationAirportCode,
                            DateTime DepartureTime,
                            BoardingCardInfo.PassengerClasses PassengerClass)
        {
            this.FlightPrefix = FlightPrefix;
            this.FlightNumber = FlightNumber;
            this.DepartureAirportCode = DepartureAirportCode;
            this.DestinationAirportCode = DestinationAirportCode;
            this.PassengerClass = PassengerClass;
            this.DepartureTime = DepartureTime;
            this.FrequentFlyerDesignator = string.Empty;
            this.FrequentFlyerNumber = string.Empty;
        }

        public void SetFrequentFlyerDetails(string designator, string number)
        {
            this.FrequentFlyerDesignator = designator;
            this.FrequentFlyerNumber = number;
        }

        public override string ToString()
        {
            return string.Format("BoardingcardLeg {0}{1} {2} to {3} {4} {5}",
                FlightPrefix, FlightNumber, DepartureAirportCode, DestinationAirportCode, 
                PassengerClass, DepartureTime);
        }
    }
}
