/*
 * Plain data record for a ticket category: its id, default description and ordering priority.
 */
namespace Alvono.SaleModel
{
    public class SaleTicketCategory
    {
        public int TicketCategoryId { get; set; }

        public string DefaultDescription { get; set; }

        public int OrderPriority { get; set; }
    }
}
