using Alvono.SaleModel;
using Lantetec.Domain.Data.Partial;
using SQLite;

namespace Lantetec.Domain.Data
{
    /// <summary>
    /// A component of a composed item (menu, package).
    /// </summary>
    public class ItemComponent
    {
        [PrimaryKey]
        public long ItemComponentId { get; set; }

        /// <summary>
        /// Indexed so that the components of one master item can be looked up by its id.
        /// </summary>
        [Indexed]
        public long MasterItemId { get; set; }

        public long? MasterItemVariantId { get; set; }

        public long ComponentItemId { get; set; }

        [Ignore]
        public virtual Item ComponentItem { get; set; }

        public long? ComponentItemVariantId { get; set; }

        [Ignore]
        public virtual ItemVariant ComponentItemVariant { get; set; }

        public decimal Qty { get; set; }

        public string Unit { get; set; }

        public decimal Ratio { get; set; }

        public int? PackageTimeslotGroupId { get; set; }

        public SaleItemComponent ToDomain()
        {
            // MasterItemId is not copied; of the master, the sale component gets only the variant
            // id.
            return new SaleItemComponent
            {
                ItemComponentId = this.ItemComponentId,
                MasterItemVariantId = this.MasterItemVariantId,
                ComponentItemId = this.ComponentItemId,
                ComponentItemDescription = this.ComponentItem?.Name,
                ComponentItemVariantId = this.ComponentItemVariantId,
                ComponentItemVariantDescription = this.ComponentItemVariant?.Description,
                Qty = this.Qty,
                Unit = this.Unit,
                Ratio = this.Ratio,
                PackageTimeslotGroupId = this.PackageTimeslotGroupId,
            };
        }
    }
}
