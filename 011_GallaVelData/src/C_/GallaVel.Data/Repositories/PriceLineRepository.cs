/*
 * Serves price lines from the in-memory _cache of the cached base repository; GetPriceLine scans
 * it for a matching Id and returns null when none is found.
 */
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class PriceLineRepository : CachedSqliteRepository<PriceLine>, IPriceLineRepository
    {
        public PriceLineRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        public PriceLine GetPriceLine(int id)
        {
            return _cache.FirstOrDefault(x => x.Id == id);
        }
    }
}
