using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.SaleModel;

namespace Alvono.Base.Base.PosTicket
{
    /// <summary>
    /// The open sale the ticket was made from, kept so that the sale can be restored as it was.
    /// </summary>
    public class PosTicketSale : PosTicketObject
    {
        public PosTicketSale() : base(TicketObjectTypes.Sale, "Sale")
        {
        }

        public Sale Sale { get; set; }
    }
}
