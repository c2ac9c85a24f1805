/*
 * Saves a completed POS ticket through the action-handler pipeline and reports the outcome to the
 * user. StorePosTicket assigns a ticket number when needed, runs the offline-completion handlers
 * and then the store handlers. It shows a dialog for the aggregated result through
 * ShowActionHandleAggregatedResult, and on success triggers the background jobs that process
 * stored tickets. ReplacePlaceholders fills receipt text tokens from the global state and the
 * ticket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.PosTicket;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket.Base;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Extensions;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Data;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;

namespace Lantetec.Domain.Services
{
    public class PosTicketStorageService : IPosTicketStorage
    {
        protected readonly IRepository<PosTicketRecord> _posTicketRecordCommandRepository;
        protected readonly ILogService _logService;
        protected readonly IReceiptConfigurationRepository _receiptConfigurationRepository;
        protected readonly IGlobalState _globalState;
        private readonly IBackgroundJobManager _backgroundJobManager;
        protected readonly IDialogService _dialogService;
        protected readonly ILocalizer _localizer;
        private readonly IActionHandlerManager _actionHandlerManager;

        public PosTicketStorageService(IRepository<PosTicketRecord> posTicketRecordCommandRepository,
            IGlobalState globalState, IReceiptConfigurationRepository receiptConfigurationRepository, ILogService logService,
            IBackgroundJobManager backgroundJobManager, IDialogService dialogService,
            ILocalizer localizer, IActionHandlerManager actionHandlerManager)
        {
            _posTicketRecordCommandRepository = posTicketRecordCommandRepository;
            _logService = logService;
            _globalState = globalState;
            _receiptConfigurationRepository = receiptConfigurationRepository;
            _backgroundJobManager = backgroundJobManager;
            _dialogService = dialogService;
            _localizer = localizer;
            _actionHandlerManager = actionHandlerManager;
        }

        /// <summary>
        /// Only Failed, UndoFailed and SuccessNotAllDone show anything; any other result shows no
        /// dialog. For the two failure cases the operation text is placed before the handler
        /// message.
        /// </summary>
        public async Task ShowActionHandleAggregatedResult(ActionHandleAggregatedResult result, string operation)
        {
            if (result.Result == ActionHandleAggregatedResult.ResultType.Failed)
            {
                await _dialogService.Message($"{operation} {result.Message}");
            }
            else if (result.Result == ActionHandleAggregatedResult.ResultType.UndoFailed)
            {
                await _dialogService.Message($"{operation} {result.Message}");
                // For UndoFailed, a second dialog lists the messages of only those undo results
                // that did not succeed, joined with ", ".
                await _dialogService.Message(_localizer.Translate("HandlerUndoFailed") + string.Join(", ", result.UndoResultList.Where(r => !r.IsSuccess).Select(r => r.Message)));
            }
            else if (result.Result == ActionHandleAggregatedResult.ResultType.SuccessNotAllDone)
            {
                // Here the operation text is not shown; the message asks the user to confirm
                // manually.
                await _dialogService.Message($"{result.Message} - {_localizer.Translate("TicketingTryConfirmManualy")}");
            }
        }

        public async Task<bool> StorePosTicket(PosTicket posTicket)
        {
            try
            {
                // A number is given only to a finished ticket that has none, so an already
                // numbered ticket keeps its number when stored again.
                if (posTicket.TicketNumber == 0 && posTicket.IsFinished)
                {
                    posTicket.TicketNumber = _globalState.GetNextTicketNumber();
                    var sale = posTicket.GetFirstOfType<PosTicketSale>();
                    if (sale != null)
                    {
                        // The first sale entry carries its own ticket number, so the new number is
                        // copied there to match the ticket.
                        sale.Sale.TicketNumber = posTicket.TicketNumber;
                    }
                    _logService.Information(this, $"Assigned ticket number {posTicket.TicketNumber}", context: posTicket.LogContext);
                }

                // The result of the offline-completion handlers is not checked; only the store
                // result below decides the return value.
                await _actionHandlerManager.Handle(Alvono.Base.Base.Enums.ActionHandlerEnum.OfflineCompletPosTicket, posTicket);
                var result = await _actionHandlerManager.Handle(Alvono.Base.Base.Enums.ActionHandlerEnum.StorePosTicket, posTicket);
                await ShowActionHandleAggregatedResult(result, _localizer.Translate("StoreFailed"));
                if (result.Result == ActionHandleAggregatedResult.ResultType.Success ||
                    result.Result == ActionHandleAggregatedResult.ResultType.SuccessNotAllDone)
                {
                    // Trigger background processes
                    _backgroundJobManager.TriggerJob(nameof(IPosTicketProcessService));
                    // Both jobs are triggered by interface name after any store that did at least
                    // part of its work, since SuccessNotAllDone counts as stored.
                    _backgroundJobManager.TriggerJob(nameof(IKitchenScreenService));
                    return true;
                }

                // Failed and UndoFailed results return false after their dialog has been shown.
                return false;
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex);
                // Exceptions are logged and rethrown, so callers see them instead of a false
                // return.
                throw;
            }
        }

        /// <summary>
        /// Replaces tokens in place in every line of the list; a line without tokens is left
        /// unchanged. Dates use DateTime.ToString with the current culture, and #CURRENT_DATE gives
        /// today's date with a midnight time.
        /// </summary>
        protected void ReplacePlaceholders(List<string> lines, PosTicket posTicket)
        {
            for (int i = 0; i < lines.Count(); i++)
            {
                lines[i] = lines[i].Replace("#LOCATION_ID", _globalState.LocationId.ToString());
                lines[i] = lines[i].Replace("#LOCATION_NAME", _globalState.LocationName);
                lines[i] = lines[i].Replace("#TRANSACTION_DATE", posTicket.TransactionDate.ToString());
                lines[i] = lines[i].Replace("#TICKET_NUMBER", posTicket.TicketNumber.ToString());
                lines[i] = lines[i].Replace("#CURRENT_DATE", DateTime.Now.Date.ToString());
                lines[i] = lines[i].Replace("#USER_ID", posTicket.UserId.ToString() ?? "");
                // A null user name becomes an empty string.
                lines[i] = lines[i].Replace("#USER_NAME", posTicket.UserName ?? "");
            }
        }
    }
}
