/*
 * Stores one company location in SQLite; LocationService orders locations by Number and shows
 * Number with Name.
 */
using VeltaZa.Common.Models.VeltaZa.Enums;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class Location
    {
        [PrimaryKey]
        public int Id { get; set; }

        public long Number { get; set; }

        public string Name { get; set; }

        public int CompanyId { get; set; }

        public LocationType LocationType { get; set; }
    }
}
