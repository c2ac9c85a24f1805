/*
 * Returns the payment amount together with any inherited Error.
 */
namespace RenbeTix.Api.Response {
    using System;

    public class StartPaymentResponse : BaseResponse
    {
        public Decimal Amount { get; set; }
    }
}
