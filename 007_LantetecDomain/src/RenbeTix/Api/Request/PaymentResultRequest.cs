/*
 * Adds a payment outcome, namely a success flag, type, total and reference, to the register,
 * reader and session ids from SessionRequest.
 */
namespace RenbeTix.Api.Request {
    using System;

    public class PaymentResultRequest : SessionRequest
    {
        public Boolean PaymentSucceeded { get; set; }

        public String PaymentType { get; set; }

        public Decimal TotalAmount { get; set; }

        public String PaymentReference { get; set; }
    }
}
