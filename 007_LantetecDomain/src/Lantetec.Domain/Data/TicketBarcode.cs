/*
 * Stored ticket barcode keyed by TicketBarcodeId and indexed by TicketCategoryId for category
 * lookups; CreatedOn is required while SoldOn is nullable, and the category object is not
 * persisted.
 */
using System;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class TicketBarcode
    {
        [PrimaryKey]
        public long TicketBarcodeId { get; set; }

        public long ItemNumber { get; set; }

        [Indexed]
        public int TicketCategoryId { get; set; }

        public String Barcode { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime? SoldOn { get; set; }

        [Ignore]
        public virtual TicketCategory TicketCategory { get; set; }
    }
}
