using Alvono.Base.PosTicket.Enums;

namespace Alvono.Base.PosTicket
{
    /// <summary>
    /// The kitchen order of the ticket: the order number the master till gave it
    /// </summary>
    public class PosTicketKitchenOrder : Base.PosTicketObject
    {
        public int OrderNumber { get; set; }

        public PosTicketKitchenOrder() : base(TicketObjectTypes.KitchenOrder, "KitchenOrder")
        {
        }
    }
}
