/*
 * Error code plus message; FromCode uses the enum member's name as the message, for example
 * UNKNOWN_ERROR.
 */
namespace Lantetec.Domain.Services.Lanvato.Api
{
    public class Error
    {
        public ErrorCode ErrorNumber { get; set; }
        public string Message { get; set; }

        public static Error FromCode(ErrorCode errorCode)
        {
            return new Error() { Message = errorCode.ToString(), ErrorNumber = errorCode };
        }
    }
}
