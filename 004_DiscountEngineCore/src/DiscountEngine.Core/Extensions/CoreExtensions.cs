/*
 * LINQ and decimal helpers, plus the rules for whether promotion details take a sale line or a
 * sale item. A detail with a SaleLineId hits only the line with that index. Otherwise, a single
 * equal item, group, subgroup, brand or tag is enough for a hit.
 */
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;

namespace DiscountEngine.Core.Extensions
{
    public static class CoreExtensions
    {
        public static bool None<T>(this IEnumerable<T> source) => !source.Any();

        public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate) => !source.Any(predicate);

        /// <summary>
        /// UnionWith skips items already in the set.
        /// </summary>
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items) => set.UnionWith(items);

        /// <summary>
        /// Midpoints go away from zero: 2.345 gives 2.35 and -2.345 gives -2.35, where Math.Round's
        /// default would give 2.34.
        /// </summary>
        public static decimal Round(this decimal value, int decimals) => Math.Round(value, decimals, MidpointRounding.AwayFromZero);

        public static IEnumerable<SalePromotion> ApplicableFor(this IEnumerable<SalePromotion> promotions, Sale sale) => PromotionFilters.PromotionsApplicableForSale(promotions, sale);

        /// <summary>A list's details take a line when no include detail is given or one takes it, and no exclude detail takes it.</summary>
        public static bool Matches(this IEnumerable<SalePromotionDetail> details, SaleLine saleLine) => Matches(details, d => Hits(d, saleLine));

        /// <summary>
        /// For a sale item, details tied to a SaleLineId never hit, so they neither include nor
        /// exclude it.
        /// </summary>
        public static bool Matches(this IEnumerable<SalePromotionDetail> details, DiscountEngineSaleItem item) =>
            Matches(details, d => !d.SaleLineId.HasValue && Matches(d, item.ItemId, item.ItemGroupId, item.ItemSubGroupId, item.ItemBrandId, item.ItemTags.Select(t => t.TagId)));

        public static IEnumerable<SaleLine> GetMatchingSaleLines(this SalePromotionDetail detail, IEnumerable<SaleLine> saleLines) =>
            saleLines.Where(sl => Hits(detail, sl));

        /// <summary>
        /// Example: an include detail for group 5 and an exclude detail for item 9. A group-5 line
        /// of item 3 passes, a group-5 line of item 9 fails, and with no include details every line
        /// not excluded passes.
        /// </summary>
        private static bool Matches(IEnumerable<SalePromotionDetail> details, Func<SalePromotionDetail, bool> hit) =>
            (details.None(d => !d.IsExcludeDetail) || details.Any(d => !d.IsExcludeDetail && hit(d))) && details.None(d => d.IsExcludeDetail && hit(d));

        private static bool Hits(SalePromotionDetail d, SaleLine l) => d.SaleLineId.HasValue
            ? d.SaleLineId == l.SaleLineIndex
            : Matches(d, l.ItemId, l.ItemGroupId, l.ItemSubGroupId, l.ItemBrandId, l.ItemTagIds);

        /// <summary>
        /// Brand is compared only when the line has one, and a tag only when the detail has one and
        /// tags are given.
        /// </summary>
        private static bool Matches(SalePromotionDetail d, long itemId, long groupId, long subGroupId, long? brandId, IEnumerable<long> tagIds) =>
            d.ItemId == itemId || d.ItemGroupId == groupId || d.ItemSubGroupId == subGroupId
            || (brandId.HasValue && d.ItemBrandId == brandId) || (d.ItemTagId.HasValue && tagIds != null && tagIds.Contains(d.ItemTagId.Value));
    }
}
