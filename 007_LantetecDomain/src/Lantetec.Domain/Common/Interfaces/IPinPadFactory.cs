/*
 * Init receives logging, global state, dialog and localizer services and returns a bool.
 * GetPinPadService finds a pin pad service by name or by integer request code.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;

namespace Lantetec.Domain.Interfaces
{
    public interface IPinPadFactory
    {
        bool Init(ILogService logService, IGlobalState globalState, IDialogService dialogService, ILocalizer localizer);
        IPinPadService GetPinPadService(string name);
        IPinPadService GetPinPadService(int requestCode);
    }
}
