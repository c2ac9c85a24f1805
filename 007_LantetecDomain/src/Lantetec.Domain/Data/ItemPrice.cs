using System;
using Alvono.SaleModel;
using SQLite;

namespace Lantetec.Domain.Data
{
    /// <summary>
    /// A price of an item, per location, price line, sale channel and variant, valid between two dates; found by its barcode.
    /// </summary>
    public class ItemPrice
    {
        /// <summary>
        /// Auto-incremented, so inserting with 0 lets SQLite assign the key.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public long ItemPriceId { get; set; }

        [Indexed]
        public long ItemId { get; set; }

        public long? ItemVariantId { get; set; }

        public decimal Price { get; set; }

        public decimal? PurchasePrice { get; set; }

        /// <summary>
        /// Indexed so that a scanned barcode can find its price row.
        /// </summary>
        [Indexed]
        public string Barcode { get; set; }

        public int? LocationId { get; set; }

        public int? PriceLineId { get; set; }

        public int? SaleChannelId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int? TicketCategoryId { get; set; }

        [Ignore]
        public virtual TicketCategory TicketCategory { get; set; }

        public SaleItemPrice ToDomain()
        {
            return new SaleItemPrice
            {
                ItemId = this.ItemId,
                ItemVariantId = this.ItemVariantId,
                Price = this.Price,
                PurchasePrice = this.PurchasePrice,
                Barcode = this.Barcode,
                LocationId = this.LocationId,
                PriceLineId = this.PriceLineId,
                SaleChannelId = this.SaleChannelId,
                StartDate = this.StartDate,
                EndDate = this.EndDate,
            };
        }
    }
}
