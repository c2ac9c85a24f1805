namespace Lantetec.Domain.Services
{
    public class ItemStockInfo
    {
        public long ItemId { get; set; }
        public int Quantity { get; set; }
    }


    public class ItemStockLocationInfo
    {
        public string VariantName { get; set; }
        public string LocationName { get; set; }
        public int Quantity { get; set; }
    }
}
