/*
 * Serves floor objects through the cached SQLite repository base and adds filtering of the cache
 * by floor.
 */
using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class FloorObjectRepository : CachedSqliteRepository<FloorObject>, IFloorObjectRepository
    {
        public FloorObjectRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        public IEnumerable<FloorObject> GetFloorObjects(int floorId)
        {
            // ToList materialises the matches, so the caller gets a separate list rather than a
            // lazy view over the cache.
            return _cache.Where(f => f.FloorId == floorId).ToList();
        }
    }
}
