/*
 * Serves flights through the cached SQLite repository base and adds a lookup by id that reads only
 * the in-memory cache.
 */
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class FlightRepository : CachedSqliteRepository<Flight>, IFlightRepository
    {
        public FlightRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        /// <summary>
        /// Returns the first cached flight whose Id matches, or null when none does; the database
        /// is not queried.
        /// </summary>
        public Flight GetFlight(int id)
        {
            return _cache.FirstOrDefault(x => x.Id == id);
        }
    }
}
