using Lantetec.Domain.Data.Common;
using SQLite;

namespace Lantetec.Domain.Data.Partial
{
    public class ItemAddon : BaseEntity
    {
        [PrimaryKey]
        public long MasterItemId { get; set; }

        [Indexed]
        public long AddonItemId { get; set; }

        [Ignore]
        public virtual Item MasterItem { get; set; }

        [Ignore]
        public virtual Item AddonItem { get; set; }

        public override string GetIdAsString()
        {
            // Joins both ids, so master 12 with addon 34 gives "12_34".
            return $"{this.MasterItemId}_{this.AddonItemId}";
        }
    }
}
