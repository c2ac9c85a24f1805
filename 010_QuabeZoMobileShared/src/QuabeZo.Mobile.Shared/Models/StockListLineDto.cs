/*
 * One line of a stock list, linked by StockListId: item, optional variant, supplier and purchase
 * price, a quantity, an optional correction and a remark.
 */
using Alvono.Base.Base.Enums;

namespace QuabeZo.Shared.Models
{
    public class StockListLineDto
    {
        public int Id { get; set; }

        public int StockListId { get; set; }

        public long ItemId { get; set; }

        public long? ItemVariantId { get; set; }

        public long? SupplierId { get; set; }

        public decimal? PurchasePrice { get; set; }
        public decimal Qty { get; set; }

        public decimal? QtyCorrection { get; set; }

        public string Remark { get; set; }
    }
}
