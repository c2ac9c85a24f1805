namespace Alvono.SaleModel
{
    /// <summary>
    /// A component of a composed item (menu, package); also kept on the sale line and the ticket line.
    /// </summary>
    public class SaleItemComponent
    {
        public long ItemComponentId { get; set; }
        public long? MasterItemVariantId { get; set; }
        public long ComponentItemId { get; set; }
        public string ComponentItemDescription { get; set; }
        public long? ComponentItemVariantId { get; set; }
        public string ComponentItemVariantDescription { get; set; }
        public decimal Qty { get; set; }
        public string Unit { get; set; }
        public decimal Ratio { get; set; }
        public int? PackageTimeslotGroupId { get; set; }
    }
}
