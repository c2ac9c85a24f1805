/*
 * Pairs a PosTicket with its long transaction data key.
 */
namespace QuabeZo.Shared.Models
{
    public class GetPosTicketResponseDto
    {
        public long TransactionDataKey { get; set; }
        public Alvono.Base.PosTicket.Base.PosTicket PosTicket { get; set; }
    }
}
