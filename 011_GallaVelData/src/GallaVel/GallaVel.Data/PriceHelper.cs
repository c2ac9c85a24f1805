using System.Collections.Generic;
using System.Linq;
using Lantetec.Domain.Data;

namespace GallaVel.Data
{
    internal static class PriceHelper
    {
        public static List<ItemPrice> FilterByPriceLine(IEnumerable<ItemPrice> prices, int? priceLineId, bool fallbackPriceLine)
        {
            var priceLinePrices = prices
                .Where(p => p.PriceLineId == priceLineId);

            // The fallback applies only when a specific price line was asked for and has no
            // prices. A null priceLineId already selects the location list.
            if (!priceLinePrices.Any() && priceLineId != null && fallbackPriceLine)
            {
                // Use location price list (no price line) when no price line is set (or was not found)
                priceLinePrices = prices
                    .Where(p => p.PriceLineId == null);
            }

            // prices is enumerated again here after Any(), so a lazy source is read twice.
            return priceLinePrices.ToList();
        }
    }
}
