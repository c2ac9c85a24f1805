/*
 * Contract for registering action steps as objects or delegates, running an action's steps with
 * aggregated results, and before and after hooks that take an action context.
 */
using Alvono.Base.Base.Enums;
using System;
using System.Threading.Tasks;

namespace Alvono.Forms.ActionHandlers
{
    public interface IActionHandlerManager
    {
        Task<ActionHandleAggregatedResult> Handle(ActionHandlerEnum action, object data = null);
        void Register(ActionHandlerEnum action, Func<object, Task<ActionHandleResult>> handler, Func<object, Task<ActionHandleResult>> undo = null);
        void Register(IActionHandler handler);
        Task<ActionContextResult> ExecuteBeforeActionAsync(ActionContext context);
        Task<ActionContextResult> ExecuteAfterActionAsync(ActionContext context);
    }
}
