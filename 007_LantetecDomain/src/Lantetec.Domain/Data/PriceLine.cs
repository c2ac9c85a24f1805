/*
 * SQLite row for a price line. New instances start with IsActive, UseVat, AllowDiscount and
 * ShowPriceInfo all true, so a new price line must clear them explicitly to turn them off.
 */
using SQLite;

namespace Lantetec.Domain.Data
{
    public class PriceLine
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; } = true;

        public bool UseVat { get; set; } = true;

        public bool AllowDiscount { get; set; } = true;

        public bool ShowPriceInfo { get; set; } = true;
        public string ExternalRef { get; set; }
        public long Number  { get; set; }
    }
}
