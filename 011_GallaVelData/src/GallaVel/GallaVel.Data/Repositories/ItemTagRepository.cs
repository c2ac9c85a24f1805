/*
 * Resolves the item tags for a location by walking two link tables: first the location's groups in
 * LocationGroupLocation, then those groups' tag ids in LocationGroupItemTag, then the matching
 * ItemTag rows. Each id list is built with ToList before the next query tests Contains against it.
 * A tag linked through several groups still appears once, because the last step filters ItemTag
 * rows rather than joining.
 */
using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class ItemTagRepository : CachedSqliteRepository<ItemTag>, Lantetec.Domain.Interfaces.IItemTagRepository
    {
        public ItemTagRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        public List<ItemTag> GetTags(long locationId)
        {
            // Starts as an empty list, so the method returns an empty list rather than null when
            // the location branch is skipped.
            var itemTags = new List<ItemTag>();

            // Get Location
            var location = _connection.Table<Location>().Single(l => l.Id == locationId);
            if (location != null)
            {
                // Get all LocationGroups id's
                var locationGroupIds = _connection.Table<LocationGroupLocation>().Where(lgl => lgl.LocationId == location.Id).Select(lgl => lgl.LocationGroupId).ToList();

                // Get all ItemTag id's associated with those groups
                var itemTagIds = _connection.Table<LocationGroupItemTag>().Where(lgit => locationGroupIds.Contains(lgit.LocationGroupId)).Select(lgit => lgit.ItemTagId).ToList();

                // Get all those items
                itemTags = _connection.Table<ItemTag>().Where(it => itemTagIds.Contains(it.ItemTagId)).ToList();
            }

            return itemTags;
        }
    }
}
