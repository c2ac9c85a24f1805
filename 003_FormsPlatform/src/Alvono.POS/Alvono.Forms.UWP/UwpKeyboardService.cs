using Lantetec.Domain.Interfaces;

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
