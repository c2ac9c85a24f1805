/*
 * Data for closing a session: a cash register id and a session id.
 */
using System;

namespace RenbeTix.Api.Request
{
    public class CloseSessionRequest
    {
        public String CashRegisterId { get; set; }

        public String SessionId { get; set; }
    }
}
