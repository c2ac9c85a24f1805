/*
 * Selects item prices that are valid for a sale context. Candidates are filtered by date window,
 * then through WhereIfAny on location, variant and sales channel. They are then filtered by price
 * line, with an optional fallback to prices that have no price line. The single-price, list and
 * per-variant entry points share this pipeline and rank results by latest start date.
 */
using Alvono.Base.Extensions;
using Alvono.SaleModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvono.SaleEngine.Services
{
    public static class SaleItemPriceService
    {
        public static SaleItemPrice GetPrice(IEnumerable<SaleItemPrice> prices, int locationId, bool fallbackPriceLine, int? priceLineId, int? saleChannelId, TimeSpan? offset = null, long? variantId = null, DateTime? baseDate = null)
        {
            prices = prices
                .Where(p => DateFilter(p, offset, baseDate))
                .WhereIfAny(p => p.LocationId, locationId)
                .WhereIfAny(p => p.ItemVariantId, variantId)
                .WhereIfAny(p => p.SaleChannelId, saleChannelId);
            prices = FilterByPriceLine(prices, priceLineId, fallbackPriceLine);

            // Descending order puts the most recent start first, and prices with no start date
            // sort last. Returns null when no price passes the filters.
            return prices.OrderByDescending(p => p.StartDate).FirstOrDefault();
        }

        /// <summary>
        /// A null priceLineId matches only prices with no price line. Falling back to those prices
        /// happens only when a specific line was requested, nothing matched it and
        /// fallbackPriceLine is set.
        /// </summary>
        private static IReadOnlyList<SaleItemPrice> FilterByPriceLine(IEnumerable<SaleItemPrice> prices, int? priceLineId, bool fallbackPriceLine)
        {
            var filteredPrices = prices.Where(p => p.PriceLineId == priceLineId);

            if (!filteredPrices.Any() && priceLineId.HasValue && fallbackPriceLine)
                filteredPrices = prices.Where(p => !p.PriceLineId.HasValue);
            return filteredPrices.ToList();
        }

        public static IReadOnlyList<SaleItemPrice> GetPrices(IEnumerable<SaleItemPrice> prices, int locationId, bool fallbackPriceLine, int? priceLineId, int? saleChannelId, string barcode = null, TimeSpan? offset = null, long? variantId = null, DateTime? baseDate = null)
        {
            prices = prices
                    .Where(p => DateFilter(p, offset, baseDate))
                    .WhereIfAny(price => price.LocationId, locationId)
                    .WhereIfAny(price => price.ItemVariantId, variantId)
                    .WhereIfAny(price => price.SaleChannelId, saleChannelId);
            prices = FilterByPriceLine(prices, priceLineId, fallbackPriceLine);

            return prices.OrderByDescending(price => price.StartDate).ToList();
        }

        public static Dictionary<long, SaleItemPrice> GetVariantPrices(IEnumerable<SaleItemPrice> prices, IEnumerable<SaleItemVariant> variants, int locationId, bool fallbackPriceLine, int? priceLineId, int? saleChannelId, TimeSpan? offset = null, DateTime? baseDate = null)
        {
            // ToDictionary throws on duplicate variant ids, and a variant with no valid price maps
            // to null.
            return variants.ToDictionary(v => v.ItemVariantId, v => GetPrice(prices, locationId, fallbackPriceLine, priceLineId, saleChannelId, offset, v.ItemVariantId, baseDate));
        }

        /// <summary>
        /// The reference time is shifted by the offset and cut to a date, so at 23:30 UTC with a
        /// +2h offset the comparison date is the next day. An end date only has to be at or after
        /// midnight of that date, so a price ending that day still passes.
        /// </summary>
        private static bool DateFilter(SaleItemPrice price, TimeSpan? offset = null, DateTime? baseDate = null)
        {
            var today = baseDate ?? DateTime.UtcNow;
            if (price.StartDate.HasValue && price.StartDate.Value.Date > today.AddHours(offset?.TotalHours ?? 0).Date)
                return false;
            if (price.EndDate.HasValue)
                return price.EndDate >= today.AddHours(offset?.TotalHours ?? 0).Date;
            return true;
        }
    }
}
