using System.Collections.Generic;
using Lantetec.Domain.Data.Common;
using SQLite;

namespace Lantetec.Domain.Data.Partial
{
    public class ItemSubGroup : BaseEntity
    {
        [PrimaryKey]
        public long ItemSubGroupId { get; set; }

        public long Number { get; set; }

        public string Name { get; set; }

        public long ItemGroupId { get; set; }

        public int CompanyId { get; set; }

        public bool IsActive { get; set; }

        public int MenuOrder { get; set; }

        [Ignore]
        public virtual ItemGroup ItemGroup { get; set; }

        [Ignore]
        public virtual List<Item> Items { get; set; }

        [Ignore]
        public virtual List<PromotionDetail> PromotionDetails { get; set; }

        #region CommonProperties implementation

        public override string GetIdAsString()
        {
            return this.ItemSubGroupId.ToString();
        }

        #endregion
    }
}
