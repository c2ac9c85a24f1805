/*
 * Stores tags and the map rows that link a tag to an item, indexed on both ids; the map row's
 * ItemTag is not a column and is set by the caller.
 */
using SQLite;

namespace Lantetec.Domain.Data
{
    public class ItemTag
    {
        [PrimaryKey]
        public long ItemTagId { get; set; }

        public string Name { get; set; }
    }

    public class ItemTagMap
    {
        [PrimaryKey]
        public long ItemTagMapId { get; set; }

        [Indexed]
        public long ItemId { get; set; }

        [Indexed]
        public long ItemTagId { get; set; }

        [Ignore]
        public virtual ItemTag ItemTag { get; set; }
    }
}
