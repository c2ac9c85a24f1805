/*
 * Reports whether a session closed, plus the inherited Error.
 */
using System;

namespace RenbeTix.Api.Response
{
    public class CloseSessionResponse : BaseResponse
    {
        public Boolean SuccessfullyClosed { get; set; }
    }
}
