/*
 * Identifies a cash register and reader when asking for a session; it holds data only.
 */
namespace RenbeTix.Api.Request {
    using System;

    public class GetSessionRequest
    {
        public String CashRegisterId { get; set; }

        public String ReaderSerialNumber { get; set; }
    }
}
