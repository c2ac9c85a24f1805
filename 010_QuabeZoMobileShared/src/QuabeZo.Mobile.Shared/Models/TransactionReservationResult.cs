using Alvono.Base.Common.Enums;

namespace QuabeZo.Shared.Models
{
    /// <summary>
    /// Answer to a refund or restore reservation of a stored transaction: the status, and the reserved ticket.
    /// </summary>
    public class TransactionReservationResult
    {
        public PosTicketReservationEnum Status { get; set; }
        public Alvono.Base.PosTicket.Base.PosTicket PosTicket { get; set; }

        public static TransactionReservationResult Failed => new TransactionReservationResult { Status = PosTicketReservationEnum.Failed };
    }
}
