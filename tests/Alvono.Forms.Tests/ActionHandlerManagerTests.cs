/*
 * Checks how ActionHandlerManager runs the handlers registered for one action: their order by
 * priority, how their results fold into one ActionHandleAggregatedResult, and how a failure rolls
 * back the handlers that already ran. Handler records each Handle and Undo call by name in a
 * shared log and returns results fixed at construction.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Forms.ActionHandlers;
using Xunit;
using static Alvono.Forms.ActionHandlers.ActionHandleAggregatedResult;

namespace Alvono.Forms.Tests
{
    public class ActionHandlerManagerTests
    {
        class Handler : IActionHandler
        {
            readonly List<string> _log;
            readonly string _name;
            readonly ActionHandleResult _result, _undo;
            public Handler(List<string> log, string name, ActionHandlerPriority priority, ActionHandleResult result = null, ActionHandleResult undo = null)
            {
                _log = log; _name = name; Priority = priority;
                _result = result ?? ActionHandleResult.Success();
                _undo = undo ?? ActionHandleResult.Success();
            }
            /// <summary>
            /// Every Handler answers StorePosTicket.
            /// </summary>
            public ActionHandlerEnum Action => ActionHandlerEnum.StorePosTicket;
            public ActionHandlerPriority Priority { get; }
            public Task<ActionHandleResult> Handle(object data) { _log.Add(_name); return Task.FromResult(_result); }
            public Task<ActionHandleResult> Undo(object data) { _log.Add("undo " + _name); return Task.FromResult(_undo); }
        }

        [Fact]
        public async Task Handlers_run_in_priority_order_and_a_refund_need_is_reported()
        {
            var log = new List<string>();
            var manager = new ActionHandlerManager(new TestLog());
            manager.Register(new Handler(log, "store", ActionHandlerPriority.NoRetrySucceed));
            manager.Register(new Handler(log, "fiscal", ActionHandlerPriority.High, ActionHandleResult.RefundNeeded("refund")));
            manager.Register(new Handler(log, "kitchen", ActionHandlerPriority.Normal));
            manager.Register(ActionHandlerEnum.Fiscalization, d => Task.FromResult(ActionHandleResult.Failed("other action")));

            var result = await manager.Handle(ActionHandlerEnum.StorePosTicket, null);

            // Normal runs before High, and High before NoRetrySucceed; the delegate registered for
            // Fiscalization is not called.
            Assert.Equal(new[] { "kitchen", "fiscal", "store" }, log);
            // A RefundNeeded from one handler becomes the overall result with its message, yet the
            // handler after it still ran.
            Assert.Equal(ResultType.RefundNeeded, result.Result);
            Assert.Equal("refund", result.Message);
            // An action with no handlers gives Success.
            Assert.Equal(ResultType.Success, (await manager.Handle(ActionHandlerEnum.ArticleVoid, null)).Result);
        }

        [Theory]
        [InlineData(true, ResultType.Failed)]
        [InlineData(false, ResultType.UndoFailed)]
        public async Task A_failure_undoes_the_earlier_handlers_in_reverse(bool undoSucceeds, ResultType expected)
        {
            var log = new List<string>();
            var manager = new ActionHandlerManager(new TestLog());
            var undo = undoSucceeds ? ActionHandleResult.Success() : ActionHandleResult.Failed("cannot undo");
            manager.Register(new Handler(log, "first", ActionHandlerPriority.Normal, undo: undo));
            manager.Register(new Handler(log, "second", ActionHandlerPriority.Normal));
            // A handler that throws counts as a failure, and the exception message becomes the
            // result's message.
            manager.Register(ActionHandlerEnum.StorePosTicket, d => throw new System.InvalidOperationException("printer offline"));
            manager.Register(new Handler(log, "last", ActionHandlerPriority.Highest));

            var result = await manager.Handle(ActionHandlerEnum.StorePosTicket, "ticket");

            // The thrower ran after first and second, so these two are undone newest first. last,
            // at Highest, never runs and is not undone.
            Assert.Equal(new[] { "first", "second", "undo second", "undo first" }, log);
            // A failed undo turns Failed into UndoFailed; in both cases one undo result is kept
            // per undone handler.
            Assert.Equal(expected, result.Result);
            Assert.Equal("printer offline", result.Message);
            Assert.Equal(2, result.UndoResultList.Count);
        }
    }
}
