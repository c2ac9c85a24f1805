/*
 * Item info with nullable stock, open and reserved quantities, and per-variant entries.
 */
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public class ItemInfoDto
    {
        public long ItemId { get; set; }

        public string Name { get; set; }

        public decimal? Stock { get; set; }

        public decimal? OpenQty { get; set; }

        public decimal? ReservedQty { get; set; }

        /// <summary>
        /// A new instance starts with an empty list rather than null.
        /// </summary>
        public List<ItemVariantInfoDto> Variants { get; set; } = new List<ItemVariantInfoDto>();
    }
}
