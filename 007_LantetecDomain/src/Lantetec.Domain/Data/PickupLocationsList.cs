/*
 * Defines pickup location lists and the link rows that join lists to locations.
 */
using SQLite;

namespace Lantetec.Domain.Data
{
    public class PickupLocationsList
    {
        [PrimaryKey]
        public int PickupLocationsListId { get; set; }
        public string Description { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>
    /// Both ids are indexed but no key is declared, so the same list and location pair can be
    /// stored twice.
    /// </summary>
    public class PickupLocationsListPickupLocation
    {
        [Indexed]
        public int PickupLocationsListId { get; set; }

        [Indexed]
        public int PickupLocationId { get; set; }

        [Ignore]
        public virtual PickupLocation PickupLocation { get; set; }

        [Ignore]
        public virtual PickupLocationsList PickupLocationsList { get; set; }
    }
}
