/*
 * Wraps a run delegate and an optional undo delegate as an IActionHandler, so an action step can
 * be registered without its own class.
 */
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using System;
using System.Threading.Tasks;

namespace Alvono.Forms.ActionHandlers
{
    public class BasicActionHandler : IActionHandler
    {
        private readonly Func<object, Task<ActionHandleResult>> _handler;
        private readonly Func<object, Task<ActionHandleResult>> _undo;

        public ActionHandlerEnum Action { get; private set; }
        /// <summary>
        /// Nothing assigns this, so it keeps the enum's default value.
        /// </summary>
        public ActionHandlerPriority Priority { get; private set; }

        public BasicActionHandler(ActionHandlerEnum action, Func<object, Task<ActionHandleResult>> handler, Func<object, Task<ActionHandleResult>> undo = null)
        {
            Action = action;
            _handler = handler;
            _undo = undo;
        }

        public Task<ActionHandleResult> Handle(object data)
        {
            return _handler(data);
        }

        public Task<ActionHandleResult> Undo(object data)
        {
            if (_undo != null)
            {
                return _undo(data);
            }

            // Without an undo delegate, undo reports success at once, so a rollback counts this
            // step as undone.
            return ActionHandleResult.Success().ToTask();
        }
    }
}
