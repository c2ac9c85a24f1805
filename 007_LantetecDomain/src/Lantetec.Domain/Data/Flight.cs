/*
 * SQLite rows for airports and flights; both use given, not generated, integer keys.
 */
using System;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class Airport
    {
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Indexed for lookups by airport code.
        /// </summary>
        [Indexed]
        public string AirportCode { get; set; }

        public string AirportName { get; set; }

        public bool EuIndicator { get; set; }
    }

    public class Flight
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string FlightPrefix { get; set; }

        /// <summary>
        /// Indexed for lookups by flight number; the index is not unique, so one number can match
        /// several rows.
        /// </summary>
        [Indexed]
        public int FlightNumber { get; set; }

        public string OperatorPrefix { get; set; }

        public string OperatorFlightNumber { get; set; }

        public string DestinationCode { get; set; }

        public string Route { get; set; }

        public bool EuIndicator { get; set; }

        public DateTime? DepartureDate { get; set; }

        public DateTime? DepartureDateTime { get; set; }

        public string Gate { get; set; }

        public string GateNumber { get; set; }

        public bool Cancelled { get; set; }
    }
}
