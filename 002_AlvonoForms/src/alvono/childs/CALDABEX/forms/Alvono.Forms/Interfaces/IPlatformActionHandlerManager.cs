/*
 * Registers platform action handlers into the given manager for a fiscalization type.
 */
using Alvono.Base.Common.Enums;
using Alvono.Forms.ActionHandlers;

namespace Alvono.Forms.Interfaces
{
    public interface IPlatformActionHandlerManager
    {
        void RegisterActionHanlers(IActionHandlerManager manager, FiscalizationType fiscalizationType);
    }
}
