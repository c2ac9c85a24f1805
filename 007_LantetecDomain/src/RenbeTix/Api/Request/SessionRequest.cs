/*
 * A base request carrying cash register, reader and session ids; PaymentResultRequest and
 * ProductSaleRequest extend it.
 */
namespace RenbeTix.Api.Request {
    using System;

    public class SessionRequest
    {
        public String CashRegisterId { get; set; }

        public String ReaderSerialNumber { get; set; }

        public String SessionId { get; set; }
    }
}
