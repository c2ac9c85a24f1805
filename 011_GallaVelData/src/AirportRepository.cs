/*
 * Serves airports through the cached SQLite repository base and adds a lookup by id that reads
 * only the in-memory cache.
 */
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class AirportRepository : CachedSqliteRepository<Airport>, IAirportRepository
    {
        public AirportRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        /// <summary>
        /// Searches the cache, not the database, and returns the first airport with a matching Id,
        /// or null when none matches.
        /// </summary>
        public Airport GetAirport(int id)
        {
            return _cache.FirstOrDefault(x => x.Id == id);
        }
    }
}
