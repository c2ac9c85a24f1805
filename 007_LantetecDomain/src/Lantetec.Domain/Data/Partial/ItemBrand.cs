using System.Collections.Generic;
using Lantetec.Domain.Data.Common;
using SQLite;

namespace Lantetec.Domain.Data.Partial
{
    public class ItemBrand : BaseEntity
    {
        [PrimaryKey]
        public long ItemBrandId { get; set; }

        public long Number { get; set; }

        public string Name { get; set; }

        [Ignore]
        public virtual List<Item> Items { get; set; }

        [Ignore]
        public virtual List<PromotionDetail> PromotionDetails { get; set; }

        #region CommonProperties implementation

        public override string GetIdAsString()
        {
            return this.ItemBrandId.ToString();
        }

        #endregion
    }
}
