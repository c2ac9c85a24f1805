/*
 * One selection entry inside a promotion list, identifying what it selects by item group,
 * subgroup, item, brand, sale line or tag, and optionally marked as an exclusion.
 */
namespace Alvono.SaleModel.DiscountEngine
{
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
        /// Checks group, subgroup, item, brand and tag in that order and describes only the first
        /// one set. Exclusions get a "-" prefix, so an excluded group 5 prints "- ItemGroup 5" and
        /// an included one " ItemGroup 5" with a leading space. SaleLineId is never shown, so a
        /// manual line detail prints an empty string.
        /// </summary>
        public override string ToString()
        {
            string excludeString = string.Empty;
            if (IsExcludeDetail)
            {
                excludeString = "-";
            }

            if (ItemGroupId != null)
            {
                return string.Format("{0} ItemGroup {1}", excludeString, ItemGroupId.Value);
            }

            if (ItemSubGroupId != null)
            {
                return string.Format("{0} ItemSubGroup {1}", excludeString, ItemSubGroupId.Value);
            }

            if (ItemId != null)
            {
                return string.Format("{0} Item {1}", excludeString, ItemId.Value);
            }

            if (ItemBrandId != null)
            {
                return string.Format("{0} Brand {1}", excludeString, ItemBrandId.Value);
            }

            if (ItemTagId != null)
            {
                return string.Format("{0} Tag {1}", excludeString, ItemTagId);
            }

            return string.Empty;
        }
    }
}
