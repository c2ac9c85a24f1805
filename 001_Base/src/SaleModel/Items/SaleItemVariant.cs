/*
 * A variant of a sale item, with its code, ordering, quantity and price.
 */
namespace Alvono.SaleModel
{
    public class SaleItemVariant
    {
        public long ItemVariantId { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool GenerateBarcode { get; set; }
        public int OrderPriority { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Example: Price 2.50 and Quantity 4 give 10.00.
        /// </summary>
        public decimal TotalPrice => Price * Quantity;
    }
}
