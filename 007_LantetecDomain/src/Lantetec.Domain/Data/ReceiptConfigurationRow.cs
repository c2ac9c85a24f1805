/*
 * Stores one line of a receipt layout with a type, alignment, raw text and an Order number, and
 * turns it into a printable line. Only RawText and Alignment feed that conversion; Type and the
 * elements are not read.
 */
using Alvono.Base.Enum;
using Alvono.Base.PrintObjects;
using SQLite;
using System.Collections.Generic;

namespace Lantetec.Domain.Data
{
    public class ReceiptConfigurationRow
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }
        public ReceiptConfigurationRowTypeEnum Type { get; set; }
        public ReceiptConfigurationRowAlignmentEnum Alignment { get; set; }
        public string RawText { get; set; }
        public int Order { get; set; }
        public int ReceiptConfigurationId { get; set; }

        [Ignore]
        public virtual ReceiptConfiguration ReceiptConfiguration { get; set; }

        [Ignore]
        public virtual List<ReceiptConfigurationElement> ReceiptConfigurationElements { get; set; }

        /// <summary>
        /// Null, empty or whitespace RawText gives one empty print line whatever the alignment.
        /// Otherwise the text goes into the Left, Center or Right slot; Center and any other value
        /// fall through to the default and are centered.
        /// </summary>
        public PrintLineBase MapConfigRowToPrintLine()
        {
            if (!string.IsNullOrWhiteSpace(this.RawText))
            {
                switch (Alignment)
                {
                    case ReceiptConfigurationRowAlignmentEnum.Left:
                        return new PrintLineText { Left = new PrintObject { Text = this.RawText } };
                    case ReceiptConfigurationRowAlignmentEnum.Center:
                    default:
                        return new PrintLineText { Center = new PrintObject { Text = this.RawText } };
                    case ReceiptConfigurationRowAlignmentEnum.Right:
                        return new PrintLineText { Right = new PrintObject { Text = this.RawText } };
                }
            }
            return new PrintLineEmpty(1);
        }
    }
}
