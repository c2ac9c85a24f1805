/*
 * Outcome of one handler step, made by factories for plain success, failure with a message, and
 * success that asks for a refund.
 */
using Newtonsoft.Json;

namespace Alvono.Forms.ActionHandlers
{
    public class ActionHandleResult
    {
        public bool IsSuccess { get; set; }
        public bool IsRefundNeeded { get; set; }
        public string Message { get; set; }

        public static ActionHandleResult Success()
        {
            return new ActionHandleResult
            {
                IsSuccess = true,
            };
        }

        public static ActionHandleResult Failed(string message)
        {
            return new ActionHandleResult
            {
                IsSuccess = false,
                Message = message
            };
        }

        /// <summary>
        /// IsSuccess stays true here, so the manager keeps running later steps and undoes nothing.
        /// </summary>
        public static ActionHandleResult RefundNeeded(string message)
        {
            return new ActionHandleResult
            {
                IsSuccess = true,
                IsRefundNeeded = true,
                Message = message
            };
        }

        public override string ToString()
        {
            // IsRefundNeeded is left out of this text.
            return $"IsSuccess: {IsSuccess}, Message: {Message}";
        }
    }
}
