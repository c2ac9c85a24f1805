/*
 * Variant-level counterpart to ItemInfoDto, keyed by both ItemId and ItemVariantId, with nullable
 * stock, open and reserved quantities.
 */
namespace QuabeZo.Shared.Models
{
    public class ItemVariantInfoDto
    {
        public long ItemId { get; set; }
        public long ItemVariantId { get; set; }

        public string Name { get; set; }

        public decimal? Stock { get; set; }

        public decimal? OpenQty { get; set; }

        public decimal? ReservedQty { get; set; }
    }
}
