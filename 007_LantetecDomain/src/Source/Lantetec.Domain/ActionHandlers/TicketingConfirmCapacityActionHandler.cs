/*
 * Confirms the capacity reservation behind a finished receipt when its ticket is stored, or for a
 * refund returns it. The ticket is converted to a sale, and only sales with a reservation id reach
 * the capacity service. That call is wrapped by the busy service on the main thread, and the user
 * may retry each failure. A refund that still fails only shows a message and succeeds. A sale that
 * fails has its ticket printing turned off and ends with a refund-needed result.
 */
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleEngine.Services;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.ActionHandlers
{
    public class TicketingConfirmCapacityActionHandler : IActionHandler
    {
        private readonly ICapacityService _capacityService;
        private readonly IDialogService _dialogService;
        private readonly ILogService _logService;
        private readonly IBusyService _busyService;
        private readonly ILocalizer _localizer;

        public TicketingConfirmCapacityActionHandler(ICapacityService capacityService, IDialogService dialogService, ILogService logService, IBusyService busyService, ILocalizer localizer)
        {
            _capacityService = capacityService;
            _dialogService = dialogService;
            _logService = logService;
            _busyService = busyService;
            _localizer = localizer;
        }

        /// <summary>
        /// Runs for the same StorePosTicket action as StoreAndPrintActionHandler, but with
        /// MustSucceed priority.
        /// </summary>
        public ActionHandlerEnum Action => ActionHandlerEnum.StorePosTicket;

        public ActionHandlerPriority Priority => ActionHandlerPriority.MustSucceed;

        public async Task<ActionHandleResult> Handle(object data)
        {
            var posTicket = data as PosTicket;

            // Other ticket types, unfinished receipts and sales without a reservation go straight
            // to Success.
            if (posTicket.TicketTypeEnum == TicketTypeEnum.RECEIPT && posTicket.IsFinished)
            {
                var sale = PosTicketConverter.ConvertPosTicketToSale(posTicket);

                if (sale.ReservationId != null)
                {
                    bool confirmResult = false;
                    bool tryConfirm = true;
                    // Loops until a call succeeds or the dialog's Confirm returns false. The
                    // second button reads Skip for refunds and Abort for sales. Each retry repeats
                    // the whole service call.
                    while (tryConfirm && !confirmResult)
                    {
                        if (sale.IsRefund)
                            confirmResult = await _busyService.BusyCallOnMainThread<bool>(() => _capacityService.Refund(sale.ReservationId.Value));
                        else
                            confirmResult = await _busyService.BusyCallOnMainThread<bool>(() => _capacityService.Confirm(sale));
                        if (!confirmResult)
                        {
                            tryConfirm = await _dialogService.Confirm(
                                _localizer.Translate("FailedConfirmReservationTryAgain"),
                                _localizer.Translate("Error"),
                                _localizer.Translate("Retry"),
                                sale.IsRefund ? _localizer.Translate("Skip") : _localizer.Translate("Abort"));
                        }
                    }
                    if (!confirmResult)
                    {
                        if (sale.IsRefund)
                        {
                            await _dialogService.MessageTranslated("FailedRefundReservation", "Message");
                        }
                        else
                        {
                            // Clears CanPrintTickets on each item sale that has ticket details.
                            // StoreAndPrintActionHandler.PrintTickets reads that flag when
                            // deciding whether to print entry tickets.
                            posTicket.GetObjectsOfType<PosTicketItemSale>().ForEach(x =>
                            {
                                if (x.TicketDetails != null)
                                {
                                    x.TicketDetails.CanPrintTickets = false;
                                }
                            });
                            return ActionHandleResult.RefundNeeded(_localizer.Translate("CapacityConfirmFailed"));
                        }
                    }
                }
            }

            return ActionHandleResult.Success();
        }

        /// <summary>
        /// The confirmation or refund is not reversed; success is returned.
        /// </summary>
        public Task<ActionHandleResult> Undo(object data)
        {
            return ActionHandleResult.Success().ToTask();
        }
    }
}
