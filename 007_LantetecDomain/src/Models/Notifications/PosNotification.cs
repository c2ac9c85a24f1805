/*
 * Base notification whose optional Message starts out null.
 */
namespace Lantetec.Domain.Models.Notifications
{
    public class PosNotification
    {
        public string Message { get; set; } = null;
    }
}
