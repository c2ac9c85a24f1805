/*
 * Purchase list of lines, each naming an item, an optional variant and a quantity; Lines starts
 * empty.
 */
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public class PurchaseListTerminalDto
    {
        public List<PurchaseListLineTerminalDto> Lines { get; set; } = new List<PurchaseListLineTerminalDto>();
    }

    public class PurchaseListLineTerminalDto
    {
        public long ItemId { get; set; }

        public long? ItemVariantId { get; set; }

        public decimal Qty { get; set; }
    }
}
