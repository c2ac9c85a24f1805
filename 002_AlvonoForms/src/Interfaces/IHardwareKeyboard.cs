/*
 * View model exposing a settable SendKeyDown callback that takes an int.
 */
using System;

namespace Alvono.Forms.Interfaces
{
    public interface IHardwareKeyboardViewModel
    {
        Action<int> SendKeyDown { get; set; }
    }
}
