/*
 * Helpers that decide, from a ticket's attached objects, whether to email the receipt and to which
 * address. Both read the same two optional objects: the send-as-mail info and the customer info.
 */
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;

namespace Alvono.Base.Base.PosTicket
{
    public static class PosticketExtensions
    {
        public static bool ShouldSendReceipt(this Alvono.Base.PosTicket.Base.PosTicket posTicket)
        {
            var customerInfo = posTicket.GetFirstOfType<PosTicketCustomerInfo>();

            // Email is sent if a send-as-mail object exists, or if the customer info asks for it.
            if (posTicket.GetFirstOfType<PosTicketSendAsMailInfo>() == null &&
                (customerInfo == null || !customerInfo.SendAsEmail))
                return false;
            return true;
        }

        public static string GetCustomerEmail(this Alvono.Base.PosTicket.Base.PosTicket posTicket)
        {
            var customer = posTicket.GetFirstOfType<PosTicketCustomerInfo>();
            var sendingAddress = posTicket.GetFirstOfType<PosTicketSendAsMailInfo>();

            // The send-as-mail address wins; if that object is absent or its address is null, the
            // customer's Email is used, otherwise null.
            return sendingAddress?.EmailAddress ?? customer?.Email ?? null;
        }
    }
}
