using System;

namespace Alvono.SaleModel
{
    /// <summary>
    /// A price of an item: per location, price line, sale channel and variant, valid between two dates.
    /// </summary>
    public class SaleItemPrice
    {
        public long ItemId { get; set; }
        public long? ItemVariantId { get; set; }
        public decimal Price { get; set; }
        public decimal? PurchasePrice { get; set; }
        public string Barcode { get; set; }
        public int? LocationId { get; set; }
        public int? PriceLineId { get; set; }
        public int? SaleChannelId { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        /// <summary>The price was entered by the user.</summary>
        public bool WasAsked { get; set; }

        /// <summary>The price was picked by the user from a list.</summary>
        public bool WasSelected { get; set; }
    }
}
