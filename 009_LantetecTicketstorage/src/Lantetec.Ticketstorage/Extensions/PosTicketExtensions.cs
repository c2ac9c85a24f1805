using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;

namespace Lantetec.Ticketstorage.Extensions
{
    public static class PosTicketExtensions
    {
        /// <summary>
        /// Check if the ticket is a refund ticket or not.
        /// </summary>
        /// <param name="posTicket"></param>
        /// <returns></returns>
        public static bool IsRefundTicket(this PosTicket posTicket)
        {
            // Both conditions must hold: a PosTicketRefundInfo item and a Refund or PaymentRefund
            // type. Either one alone does not make a refund.
            return posTicket.GetFirstOfType<PosTicketRefundInfo>() != null && (posTicket.TicketTypeEnum == TicketTypeEnum.Refund || posTicket.TicketTypeEnum == TicketTypeEnum.PaymentRefund);
        }
        
        /// <summary>
        /// Check if the ticket is stored, but not finished yet.
        /// </summary>
        /// <param name="posTicket"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static bool IsOnHoldTicket(this PosTicket posTicket,  TransactionStorageItem transaction)
        {
            // The ticket's own finished flag does not change the result. Only an unfinished stored
            // transaction counts as on hold.
            return posTicket.IsFinished && transaction.IsFinished == false || posTicket.IsFinished == false && transaction.IsFinished == false;
        }
    }
}
