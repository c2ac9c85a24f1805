/*
 * Implements the keyboard service with Show and Close doing nothing.
 */
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.UWP
{
    public class UwpKeyboardService : IKeyboardService
    {
        public void Close()
        {
        }

        public void Show()
        {
        }
    }
}
