/*
 * Keeps the link tables LocationGroupLocation and LocationGroupItemTag in step with the
 * LocationGroup rows that SqliteRepository stores. When groups are added, one link row is written
 * for each location and each item tag a group carries. When groups are removed, the links for
 * those group ids are deleted from both tables. Each override runs the base hook before its own
 * work.
 */
using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using GallaVel.Extensions;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class LocationGroupRepository : SqliteRepository<LocationGroup>, ILocationGroupRepository
    {
        public LocationGroupRepository(IDatabaseService databaseService) : base(databaseService)
        {
        }

        /// <summary>
        /// A group whose Locations or ItemTags is null gets no rows of that kind. InsertOrReplace
        /// lets a link that collides with an existing row replace it rather than fail.
        /// </summary>
        protected override void AddRelatedData(IReadOnlyList<LocationGroup> locationGroups)
        {
            base.AddRelatedData(locationGroups);
            var rowsInserted = 0;

            // Insert LocationGroupLocation link table rows
            locationGroups
                .Where(lg => lg.Locations != null)
                .SelectMany(lg => lg.Locations.Select(l => new LocationGroupLocation { LocationGroupId = lg.Id, LocationId = l.Id }))
                .ToList()
                .ForEach(lgl => rowsInserted += _connection.InsertOrReplace(lgl));

            // Insert LocationGroupItemTag link table rows
            locationGroups
                .Where(lg => lg.ItemTags != null)
                .SelectMany(lg => lg.ItemTags.Select(it => new LocationGroupItemTag { LocationGroupId = lg.Id, ItemTagId = it.ItemTagId }))
                .ToList()
                .ForEach(lgit => rowsInserted += _connection.InsertOrReplace(lgit));
        }

        protected override void RemoveRelatedData(IReadOnlyList<LocationGroup> locationGroups)
        {
            base.RemoveRelatedData(locationGroups);
            // Only the ids of the passed groups decide what is removed, so their Locations and
            // ItemTags lists play no part in the deletion.
            var deleteIds = locationGroups.Select(x => x.Id).ToList();

            // First delete existing LocationGroupLocation link table rows
            _connection.RemoveRange("LocationGroupLocation", "LocationGroupId", deleteIds);

            // First delete existing LocationGroupItemTag link table rows
            _connection.RemoveRange("LocationGroupItemTag", "LocationGroupId", deleteIds);
        }
    }
}
