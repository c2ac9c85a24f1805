/*
 * Plain data carriers for stock quantities, one keyed by item id and one by variant and location
 * name.
 */
namespace Lantetec.Domain.Services
{
    public class ItemStockDto
    {
        public long ItemId { get; set; }
        public int Quantity { get; set; }
    }


    public class ItemLocationStockDto
    {
        public string VariantName { get; set; }
        public string LocationName { get; set; }
        public int Quantity { get; set; }
    }
}
