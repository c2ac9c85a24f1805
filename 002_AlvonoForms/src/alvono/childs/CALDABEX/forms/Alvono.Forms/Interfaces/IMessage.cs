/*
 * Shows a toast message for a long or short duration.
 */
namespace Alvono.Forms.Interfaces
{
    public interface IMessage
    {
        void ShowToastLong(string message);
        void ShowToastShort(string message);
    }
}
