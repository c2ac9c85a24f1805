/*
 * SQLite rows for floors and the objects on them, joined by FloorObject.FloorId.
 */
using System.Collections.Generic;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class Floor
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Not a column; SQLite reads leave it null until it is filled from FloorObject rows.
        /// </summary>
        [Ignore]
        public virtual List<FloorObject> FloorObjects { get; set; }
    }

    /// <summary>
    /// A table (or other object) on a floor.
    /// </summary>
    public class FloorObject
    {
        [PrimaryKey]
        public int Id { get; set; }

        [Indexed]
        public int FloorId { get; set; }

        public string Text { get; set; }
    }
}
