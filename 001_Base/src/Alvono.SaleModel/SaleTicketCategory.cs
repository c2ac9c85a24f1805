/*
 * Ticket category with an id, a default description and an order priority; the debugger shows its
 * id and description.
 */
namespace Alvono.SaleModel
{
    using System.Diagnostics;

    [DebuggerDisplay("Identifier={this.TicketCategoryId} Description={this.DefaultDescription}")]
    public class SaleTicketCategory
    {
        public int TicketCategoryId { get; set; }

        public string DefaultDescription { get; set; }

        public int OrderPriority { get; set; }
    }
}
