/*
 * Stored barcode number range with an auto-incremented key and Start and End bounds; LastUsed is
 * nullable and starts null.
 */
using SQLite;

namespace Lantetec.Domain.Data
{
    public class TicketBarcodeRange
    {
        [PrimaryKey, AutoIncrement]
        public long TicketBarcodeRangeId { get; set; }

        public long Start { get; set; }

        public long? LastUsed { get; set; }

        public long End { get; set; }

        public int AttractionCode { get; set; }
    }
}
