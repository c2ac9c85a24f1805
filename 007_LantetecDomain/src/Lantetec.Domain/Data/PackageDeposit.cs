/*
 * SQLite row holding a deposit amount and description tied to an item by ItemId; the id is
 * supplied by code, not generated.
 */
using SQLite;

namespace Lantetec.Domain.Data
{
    public class PackageDeposit
    {
        [PrimaryKey]
        public int Id { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
        public long ItemId { get; set; }
    }

}
