/*
 * Groups handlers by action and, when an action is handled, runs them in priority order until one
 * fails. Each step's result goes into one aggregated result. After a failure or exception, the
 * steps that already ran are undone in reverse order and the run ends. The before and after action
 * hooks leave the handler lists alone.
 */
using Alvono.Base.Base.Enums;
using Alvono.Forms.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvono.Forms.ActionHandlers
{
    public class ActionHandlerManager : IActionHandlerManager
    {
        private readonly ILogService _logService;
        /// <summary>
        /// OrderBy in Handle is stable, so handlers of equal priority run in the order they were
        /// registered.
        /// </summary>
        protected Dictionary<ActionHandlerEnum, List<IActionHandler>> _handlers = new Dictionary<ActionHandlerEnum, List<IActionHandler>>();

        public ActionHandlerManager(ILogService logService)
        {
            _logService = logService;
        }

        public void Register(IActionHandler handler)
        {
            var action = handler.Action;

            if (!_handlers.ContainsKey(action))
            {
                _handlers[action] = new List<IActionHandler>();
            }

            var handlerList = _handlers[action];

            // Contains uses Equals, which compares by reference unless overridden, so the same
            // instance is kept only once. The delegate overload wraps a new instance on each call,
            // so it always adds an entry.
            if (!handlerList.Contains(handler))
            {
                handlerList.Add(handler);
            }
        }

        /// <summary>
        /// The wrapper's Priority is never set, so these handlers all carry the enum's default
        /// priority.
        /// </summary>
        public void Register(ActionHandlerEnum action, Func<object, Task<ActionHandleResult>> handler, Func<object, Task<ActionHandleResult>> undo = null)
        {
            Register(new BasicActionHandler(action, handler, undo));
        }

        /// <summary>The handlers that take part in a panel's action before its own work: none are registered on the till, so the panel keeps its own result.</summary>
        public Task<ActionContextResult> ExecuteBeforeActionAsync(ActionContext context) => Task.FromResult(new ActionContextResult());

        /// <summary>The handlers that take part in a panel's action after its own work: none are registered on the till.</summary>
        public Task<ActionContextResult> ExecuteAfterActionAsync(ActionContext context) => Task.FromResult(new ActionContextResult());

        public async Task<ActionHandleAggregatedResult> Handle(ActionHandlerEnum action, object data = null)
        {
            var result = new ActionHandleAggregatedResult();

            // An action with no handlers returns a result reading Success, the enum's first value.
            if (!_handlers.ContainsKey(action))
            {
                return result;
            }

            var handlers = _handlers[action].OrderBy(x => x.Priority).ToList();

            _logService.Information<ActionHandlerManager>(this, $"Handle {action} with {handlers.Count} handlers");

            for (var i = 0; i < handlers.Count; i++)
            {
                var handler = handlers[i];

                ActionHandleResult handleResult;

                try
                {
                    handleResult = await handler.Handle(data);
                }
                catch (Exception exception)
                {
                    _logService.Exception<ActionHandlerManager>(this, exception, false, method: nameof(Handle), message: $"{handler.GetType().Name}.{nameof(handler.Handle)} exception");
                    // A thrown exception becomes a failed result with its message, so it takes the
                    // same undo path as a reported failure.
                    handleResult = ActionHandleResult.Failed(exception.Message);
                }

                result.ResultList.Add(handleResult);

                if (!handleResult.IsSuccess)
                {
                    result.Result = ActionHandleAggregatedResult.ResultType.Failed;
                    result.Message = handleResult.Message;

                    // Undo
                    for (var j = i - 1; j >= 0; j--)
                    {
                        // j counts down from i - 1. With A, B, C and C failing at i = 2, B is
                        // undone and then A. The failing step is not undone, and a failure at i =
                        // 0 undoes nothing.
                        var undoHandler = handlers[j];

                        ActionHandleResult undoResult;

                        try
                        {
                            undoResult = await undoHandler.Undo(data);
                        }
                        catch (Exception exception)
                        {
                            _logService.Exception<ActionHandlerManager>(this, exception, false, method: nameof(Handle), message: $"{undoHandler.GetType().Name}.{nameof(undoHandler.Undo)} exception");
                            undoResult = ActionHandleResult.Failed(exception.Message);
                        }

                        if (!undoResult.IsSuccess)
                        {
                            // UndoFailed, once set, stays even if later undos succeed. Undos that
                            // throw count as failed, and the remaining undos still run. Message
                            // keeps the original failure's text.
                            result.Result = ActionHandleAggregatedResult.ResultType.UndoFailed;
                        }

                        result.UndoResultList.Add(undoResult);
                    }

                    return result;
                }
                else
                {
                    if (handleResult.IsRefundNeeded)
                    {
                        // A refund request does not stop the run or trigger undos, and a later
                        // refund step overwrites this Message.
                        result.Result = ActionHandleAggregatedResult.ResultType.RefundNeeded;
                        result.Message = handleResult.Message;
                    }
                }
            }

            return result;
        }
    }
}
