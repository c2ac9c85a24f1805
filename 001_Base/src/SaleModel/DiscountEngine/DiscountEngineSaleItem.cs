/*
 * Describes a sale item as the discount engine sees it: identity, name, price, whether discounts
 * are allowed, and the brand, group, subgroup and tag fields that promotion details also refer to.
 */
using System.Collections.Generic;

namespace Alvono.SaleModel.DiscountEngine
{
    public class DiscountEngineSaleItem
    {
        public long ItemId { get; set; }

        public string Name { get; set; }

        public bool AllowDiscount { get; set; }

        public int? ItemBrandId { get; set; }

        public int ItemSubGroupId { get; set; }

        public int ItemGroupId { get; set; }

        public decimal Price { get; set; }

        public List<SaleItemTag> ItemTags { get; set; } = new List<SaleItemTag>();
    }
}
