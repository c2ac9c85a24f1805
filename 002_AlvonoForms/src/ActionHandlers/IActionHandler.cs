/*
 * One action step: grouped by Action, run in Priority order, and rolled back with Undo after a
 * later step fails.
 */
using Alvono.Base.Base.Enums;
using System.Threading.Tasks;

namespace Alvono.Forms.ActionHandlers
{
    public interface IActionHandler
    {
        ActionHandlerEnum Action { get; }
        ActionHandlerPriority Priority { get; }
        Task<ActionHandleResult> Handle(object data);
        Task<ActionHandleResult> Undo(object data);
    }
}
