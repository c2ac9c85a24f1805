/*
 * Item record for a terminal: id, number, name, whether stock keeping applies, and its barcodes.
 */
using System.Collections.Generic;

namespace QuabeZo.Shared.Models
{
    public class ItemTerminalDto
    {
        public long ItemId { get; set; }

        public string Number { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Item uses stock keeping
        /// </summary>
        public bool StockKeeping { get; set; }

        /// <summary>
        /// No initializer, so this is null until set.
        /// </summary>
        public List<string> Barcodes { get; set; }
    }
}
