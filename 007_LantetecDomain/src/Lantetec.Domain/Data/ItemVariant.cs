/*
 * Stores one variant row of an item in SQLite and turns it into the sale model's variant.
 */
using Alvono.SaleModel;
using SQLite;
using VeltaZa.Common.Models.VeltaZa.Enums;

namespace Lantetec.Domain.Data
{
    public class ItemVariant
    {
        [PrimaryKey]
        public long ItemVariantId { get; set; }

        [Indexed]
        public long ItemId { get; set; }

        public long Number { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }

        public int OrderPriority { get; set; }

        public PrintTicket PrintTicket { get; set; }

        public bool GenerateBarcode { get; set; }

        public decimal? Quantity { get; set; }

        public SaleItemVariant ToDomain()
        {
            // Quantity is cast to int, which truncates toward zero, and null becomes 0: 2.7 gives
            // 2 and -1.5 gives -1. ItemId, Number and PrintTicket are not copied.
            return new SaleItemVariant
            {
                ItemVariantId = this.ItemVariantId,
                Code = this.Code,
                Description = this.Description,
                GenerateBarcode = this.GenerateBarcode,
                OrderPriority = this.OrderPriority,
                Quantity = (int)(this.Quantity ?? 0),
            };
        }
    }
}
