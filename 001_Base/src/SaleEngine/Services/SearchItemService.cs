/*
 * Looks up items for a sale by barcode or by name text.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Extensions;
using Alvono.SaleModel;

namespace Alvono.SaleEngine.Services
{
    public static class SearchItemService
    {
        /// <summary>
        /// Keeps prices with this barcode that are active on the local current date and are either
        /// location-neutral or for this location, newest start first, then applies WhereIfAny on
        /// location. Returns two nulls when no price matches; the item can still be null if no item
        /// has the price's id.
        /// </summary>
        public static System.Tuple<SaleItem, SaleItemPrice> FindItemByBarcode(IQueryable<SaleItem> items, IQueryable<SaleItemPrice> prices, string barcode, int locationId)
        {
            var barcodesPrices = prices
                .Where(p => p.Barcode == barcode)
                .Where(p => p.StartDate == null || p.StartDate <= System.DateTime.Today)
                .Where(p => p.EndDate == null || p.EndDate >= System.DateTime.Today)
                .Where(p => p.LocationId == null || p.LocationId == locationId)
                .OrderByDescending(p => p.StartDate)
                .ToList();
            var price = barcodesPrices.WhereIfAny(p => p.LocationId, locationId).FirstOrDefault();
            if (price == null)
                return System.Tuple.Create<SaleItem, SaleItemPrice>(null, null);

            return System.Tuple.Create(items.FirstOrDefault(i => i.ItemId == price.ItemId), price);
        }

        public static IList<SaleItem> FindItemsByText(IQueryable<SaleItem> items, string text, int locationId)
        {
            // Matches case-insensitively by lowercasing both the search text and the item names.
            text = text.ToLower();
            return items.Where(i => i.Name.ToLower().Contains(text)).ToList();
        }
    }
}
