/*
 * PaymentErrorType names why a payment failed; NotSet is value 0, so it is the default for an
 * unassigned ErrorType. EftPaymentResult gathers the error state, card and terminal data, raw
 * response text and receipt lines to print.
 */
using Alvono.Forms.Components;
using Alvono.Forms.Models;
using System.Collections.Generic;
using Alvono.Base.PrintObjects;

namespace Lantetec.Domain.Models
{
    public enum PaymentErrorType
    {
        NotSet,
        ActivityNotFound,
        ResultTextIsNull,
        PendingTransaction,
        NotSupported,
    }

    /// <summary>What a pin pad answers to a payment, refund or reprint request.</summary>
    public class EftPaymentResult
    {
        public bool HasError { get; set; }
        public PaymentErrorType ErrorType { get; set; }
        public string ErrorMessage { get; set; }
        public int ResultCode { get; set; }
        public string ResultString { get; set; }
        public string CardBrand { get; set; }
        public string CardName { get; set; }
        public string Pan { get; set; }
        public string TerminalID { get; set; }
        public string EftTransactionIdentifier { get; set; }
        public bool EftSignatureRequired { get; set; }
        public string PaymentResult { get; set; }
        public string ResponseData { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new result has no receipt lines rather than null.
        /// </summary>
        public List<PrintLineBase> EftReceiptLinesToPrint { get; set; } = new List<PrintLineBase>();
    }
}
