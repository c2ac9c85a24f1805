/*
 * SQLite row for a company's pickup location; its list links are not stored as a column and stay
 * null unless code assigns them.
 */
using SQLite;
using System.Collections.Generic;

namespace Lantetec.Domain.Data
{
    public class PickupLocation
    {
        [PrimaryKey]
        public int PickupLocationId { get; set; }
        public string Description { get; set; }
        public string Remark { get; set; }
        public int CompanyId { get; set; }

        [Ignore]
        public virtual List<PickupLocationsListPickupLocation> PickupLocationsListPickupLocations { get; set; }
    }
}
