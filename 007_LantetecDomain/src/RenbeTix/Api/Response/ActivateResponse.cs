/*
 * The activation result; LanvatoViewModel keeps retrying until Authenticated is true.
 */
namespace RenbeTix.Api.Response {
    using System;

    public class ActivateResponse : BaseResponse
    {
        public Boolean Authenticated { get; set; }

        public String CashRegisterId { get; set; }
    }
}
