/*
 * Contract for creating and cancelling notifications by integer id, plus a read-only
 * synchronization id.
 */
namespace Alvono.Forms.Interfaces
{
    public interface INotificationService
    {
        int SynchronizationId { get; }
        void CancelNotification(int id);
        void CreateNotification(int id, string title, string desc);
    }
}
