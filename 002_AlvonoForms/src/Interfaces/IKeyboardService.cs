/*
 * Shows or closes the keyboard; both calls take no arguments and return nothing.
 */
namespace Alvono.Forms.Interfaces
{
    public interface IKeyboardService
    {
        void Close();
        void Show();
    }
}
