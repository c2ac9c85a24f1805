/*
 * Carries the new session id; StartSessionAsync inspects only its Error.
 */
namespace RenbeTix.Api.Response {
    using System;

    public class StartSessionResponse : BaseResponse
    {
        public String SessionId { get; set; }
    }
}
