using Alvono.Base.Base.Enums;
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public class StockListTypeDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public QtyEffect QtyEffect { get; set; }

        public bool NeedsConfirm { get; set; }

        public int CompanyId { get; set; }

        public bool NeedsQty { get; set; }

        public bool MergeDuplicates { get; set; }

        /// <summary>
        /// If purchase stock type in Skye it will be obligatory complete combo Supplier, PurchasePrice for every lnie of this transaction
        /// </summary>
        public bool EnforceStockKeeping { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null unless a caller or the deserializer sets it; check
        /// before iterating over the lists.
        /// </summary>
        public List<StockListDto> StockLists { get; set; }
    }
}
