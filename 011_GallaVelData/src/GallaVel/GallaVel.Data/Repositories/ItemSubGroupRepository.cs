/*
 * Looks up item subgroups in the cache kept by CachedSqliteRepository, by id or by number,
 * returning the first match or null when none matches.
 */
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Data.Partial;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class ItemSubGroupRepository : CachedSqliteRepository<ItemSubGroup>, IItemSubGroupRepository
    {
        public ItemSubGroupRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        public ItemSubGroup GetItemSubGroup(long itemSubGroupId)
        {
            return _cache.FirstOrDefault(x => x.ItemSubGroupId == itemSubGroupId);
        }

        public ItemSubGroup GetItemSubGroupByNumber(long itemSubGroupNumber)
        {
            // Number is a separate key from ItemSubGroupId; if several subgroups share a number,
            // whichever comes first in the cache is returned.
            return _cache.FirstOrDefault(x => x.Number == itemSubGroupNumber);
        }
    }
}
