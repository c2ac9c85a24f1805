/*
 * Result of a fiscalization call: a success flag and error text, the fiscal object, lines to
 * print, the receipt dates and invoice id to update, and an optional receipt bitmap.
 */
using System.Collections.Generic;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Models
{
    public class SlovakFiscalResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public PosTicketSKFiscalization FiscalObject { get; set; }
        public List<PrintLineBase> PrintObjects { get; set; }
        public SlovakFiscalUpdateReceipt DocumentToUpdate { get; set; }
        public byte[] ReceiptBitmap { get; set; }
    }

    public class SlovakFiscalUpdateReceipt
    {
        public System.DateTime? CreateDate { get; set; }
        public System.DateTime? IssueDate { get; set; }
        public string InvoiceId { get; set; }
    }
}
