/*
 * Notification that also reports whether the cash drawer is open, fixed at construction.
 */
namespace Lantetec.Domain.Models.Notifications
{
    public class CashDrawerNotification: PosNotification
    {
        public CashDrawerNotification(bool isOpened)
        {
            this.IsOpened = isOpened;
        }
        public bool IsOpened { get; }
    }
}
