/*
 * Serves item groups through the cached SQLite repository base and adds two cache-only lookups,
 * one by group id and one by number.
 */
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class ItemGroupRepository : CachedSqliteRepository<ItemGroup>, IItemGroupRepository
    {
        public ItemGroupRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        /// <summary>
        /// Returns the first cached group with this ItemGroupId, or null; the database is not
        /// queried.
        /// </summary>
        public ItemGroup GetItemGroup(long itemGroupId)
        {
            return _cache.FirstOrDefault(x => x.ItemGroupId == itemGroupId);
        }

        /// <summary>
        /// Matches on Number rather than on the id and returns the first hit, so a duplicated
        /// number resolves to whichever group comes first in the cache.
        /// </summary>
        public ItemGroup GetItemGroupByNumber(long itemGroupNumber)
        {
            return this._cache.FirstOrDefault(x => x.Number == itemGroupNumber);
        }
    }
}
