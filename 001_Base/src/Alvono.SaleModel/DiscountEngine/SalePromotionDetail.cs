/*
 * One matching rule inside a promotion list, by item group, subgroup, item, brand, sale line or
 * tag, which can be marked as an exclusion.
 */
namespace Alvono.SaleModel.DiscountEngine
{
    using System;

    public class SalePromotionDetail
    {
        public long ListId { get; set; }
        public long DetailId { get; set; }
        public long? ItemGroupId { get; set; }
        public long? ItemId { get; set; }
        public long? ItemBrandId { get; set; }
        public long? ItemSubGroupId { get; set; }
        public int? SaleLineId { get; set; }
        public long? ItemTagId { get; set; }
        public bool IsExcludeDetail { get; set; }

        /// <summary>
        /// Only the first set field in the order group, subgroup, item, brand, tag is shown, with
        /// "-" in front for exclusions. For example, an excluded item 5 gives "- Item 5", and an
        /// included one gives " Item 5". A detail with only SaleLineId set gives an empty string.
        /// </summary>
        public override string ToString()
        {
            var simuls = String.Empty;
            if (IsExcludeDetail) simuls = "-";

            if (ItemGroupId.HasValue)
            {
                return $"{simuls} ItemGroup {ItemGroupId.Value}";
            }

            if (ItemSubGroupId.HasValue)
            {
                return $"{simuls} ItemSubGroup {ItemSubGroupId.Value}";
            }

            if (ItemId.HasValue)
            {
                return $"{simuls} Item {ItemId.Value}";
            }

            if (ItemBrandId.HasValue)
            {
                return $"{simuls} Brand {ItemBrandId.Value}";
            }

            if (ItemTagId.HasValue)
            {
                return $"{simuls} Tag {ItemTagId}";
            }
            return String.Empty;
        }
    }
}
