/*
 * Carries the cash register, merchant and reader identifiers that ActivateReaderAsync fills from
 * settings.
 */
namespace RenbeTix.Api.Request {
    using System;

    public class ActivateRequest
    {
        public String CashRegisterId { get; set; }

        public String MerchantCode { get; set; }

        public String ReaderSerialNumber { get; set; }
    }
}
