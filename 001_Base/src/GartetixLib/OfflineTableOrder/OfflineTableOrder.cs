/*
 * Holds one invoice identifier and the amount paid against it.
 */
using System;

namespace Alvono.Base.Base.PosTicket
{
    public class PosTicketInvoicePaymentDetail
    {
        public String InvoiceId { get; set; }
        public Decimal Amount { get; set; }
    }
}
