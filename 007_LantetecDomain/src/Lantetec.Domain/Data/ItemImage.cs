using SQLite;

namespace Lantetec.Domain.Data
{
    public class ItemImage
    {
        [PrimaryKey]
        public long Id { get; set; }

        [Indexed]
        public long ItemId { get; set; }

        public string FileName { get; set; }

        public byte[] FileContent { get; set; }
    }

    /// <summary>
    /// How the barcodes of an item's tickets of one ticket category are printed.
    /// </summary>
    public class ItemBarcodePrintSetting
    {
        [PrimaryKey]
        public int Id { get; set; }

        [Indexed]
        public long ItemId { get; set; }

        public int TicketCategoryId { get; set; }

        public BarcodePrintUsageTypes BarcodePrintUsageType { get; set; }
    }
}
