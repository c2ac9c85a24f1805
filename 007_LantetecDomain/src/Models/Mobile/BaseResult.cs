/*
 * Base reply carrying a success flag and a message that defaults to empty.
 */
namespace Lantetec.Domain.Mobile.Base
{
    public class BaseResult
    {
        public bool Success { get; set; }
        public string Message { get; set; } = "";
    }
}
