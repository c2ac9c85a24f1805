/*
 * Stores location groups and two link tables that tie a group to its locations and to its item
 * tags. Each link table has a unique two-column index, so a pair can be stored only once and
 * inserting it again fails. Neither link table has a primary key. The Locations and ItemTags lists
 * are not columns and are filled by the caller.
 */
using System.Collections.Generic;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class LocationGroup
    {
        [PrimaryKey]
        public long Id { get; set; }

        public string Name { get; set; }

        public int CompanyId { get; set; }

        [Ignore]
        public virtual List<Location> Locations { get; set; }

        [Ignore]
        public virtual List<ItemTag> ItemTags { get; set; }
    }

    public class LocationGroupLocation
    {
        [Indexed(Name = "LocationGroupLocation_Key", Order = 1, Unique = true)]
        public long LocationGroupId { get; set; }

        [Indexed(Name = "LocationGroupLocation_Key", Order = 2, Unique = true)]
        public int LocationId { get; set; }
    }

    public class LocationGroupItemTag
    {
        [Indexed(Name = "LocationGroupItemTag_Key", Order = 1, Unique = true)]
        public long LocationGroupId { get; set; }

        [Indexed(Name = "LocationGroupItemTag_Key", Order = 2, Unique = true)]
        public long ItemTagId { get; set; }
    }
}
