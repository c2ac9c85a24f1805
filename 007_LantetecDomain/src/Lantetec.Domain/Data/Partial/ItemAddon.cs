/*
 * Link row tying an addon item to a master item; the two ids together form one unique index, so
 * each pair is stored at most once.
 */
using Lantetec.Domain.Data.Common;
using SQLite;

namespace Lantetec.Domain.Data.Partial
{
    public class ItemAddon : BaseEntity
    {
        [Indexed(Name = "ItemAddon_Key", Order = 1, Unique = true)]
        public long MasterItemId { get; set; }

        [Indexed(Name = "ItemAddon_Key", Order = 2, Unique = true)]
        public long AddonItemId { get; set; }

        [Ignore]
        public virtual Item MasterItem { get; set; }

        [Ignore]
        public virtual Item AddonItem { get; set; }

        /// <summary>
        /// Master 12 and addon 40 give "12_40".
        /// </summary>
        public override string GetIdAsString()
        {
            return $"{this.MasterItemId}_{this.AddonItemId}";
        }
    }
}
