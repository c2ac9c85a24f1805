using System.Collections.Generic;
using SQLite;

namespace Lantetec.Domain.Data
{
    public class TicketCategory
    {
        [PrimaryKey]
        public int TicketCategoryId { get; set; }

        public string TicketCategoryCode { get; set; }

        public string DefaultDescription { get; set; }

        public int OrderPriority { get; set; }

        [Ignore]
        public virtual List<ItemBarcodePrintSetting> ItemBarcodePrintSettings { get; set; }

        [Ignore]
        public virtual List<TicketBarcode> TicketBarcodes { get; set; }

        [Ignore]
        public virtual List<ItemPrice> ItemPrices { get; set; }

        /// <summary>
        /// TicketCategoryCode is not copied, so the sale-model category carries no code.
        /// </summary>
        public Alvono.SaleModel.SaleTicketCategory ToDomain()
        {
            return new Alvono.SaleModel.SaleTicketCategory
            {
                DefaultDescription = DefaultDescription,
                OrderPriority = OrderPriority,
                TicketCategoryId = TicketCategoryId,
            };
        }
    }
}
