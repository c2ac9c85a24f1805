/*
 * SQLite row for one formatted text element, tied to a receipt configuration row by
 * ReceiptConfigurationRowId; the database assigns its id.
 */
using Alvono.Base.Enum;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class ReceiptConfigurationElement
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }
        public string Text { get; set; }
        public ReceiptConfigurationElementFormatTypeEnum Format { get; set; }
        public int ReceiptConfigurationRowId { get; set; }

        [Ignore]
        public virtual ReceiptConfigurationRow ReceiptConfigurationRow { get; set; }
    }
}
