/*
 * Runs the cart actions for deleting the selected line and aborting a whole sale, on top of the
 * shared sale logic in BaseSaleService. DeleteSelectedLine checks the selection and lock state,
 * asks for confirmation and either removes one line or, for a restored sale with a single line,
 * hands off to StopSale. StopSale confirms, prints any EFT slips, marks the sale stopped and
 * finished, stores it and cancels a capacity reservation. Dialogs go through Confirm, which always
 * uses the translated Confirmation, Yes and No captions.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using System;
using System.Threading.Tasks;
using System.Linq;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;
using Alvono.Base.PrintObjects;
using System.Collections.Generic;
using Alvono.Forms;
using Alvono.Base.Base.Enums;
using Lantetec.Domain.Data;

namespace Lantetec.Domain.Services.SaleServices
{
    public class CartService : BaseSaleService
    {
        private readonly IBusyService _busyService;
        private readonly ILocalizer _localizer;
        private readonly IDialogService _dialogService;
        private readonly ILogService _logService;
        private readonly IImportedSettingItemRepository _importedSettingItemRepository;
        private readonly IGlobalState _globalState;
        private readonly ISaleStorageService _saleStorageService;
        private readonly IPosTicketStorage _posTicketStorage;
        private readonly ICapacityService _capacityService;
        private readonly ParkingService _parkingService;
        private readonly PrintHelperService _printHelperService;
        public CartService(
            IBusyService busyService, 
            ILocalizer localizer, 
            IDialogService dialogService, 
            ILogService logService, 
            IImportedSettingItemRepository importedSettingItemRepository,
            ISecondDeviceService secondDeviceService,
            IGlobalState globalState,
            ISaleStorageService saleStorageService,
            IPosTicketStorage posTicketStorage,
            IRepository<PromotionSetting> promotionSettingRepository,
            IPromotionRepository promotionRepository,
            IRepository<CardSchema> cardSchemaRepository,
            ICapacityService capacityService,
            ParkingService parkingService,
            PrintHelperService printHelperService)
            : base(dialogService, globalState, localizer, secondDeviceService, promotionSettingRepository, promotionRepository, cardSchemaRepository)
        {
            _busyService = busyService;
            _localizer = localizer;
            _dialogService = dialogService;
            _logService = logService;
            _importedSettingItemRepository = importedSettingItemRepository;
            _globalState = globalState;
            _saleStorageService = saleStorageService;
            _posTicketStorage = posTicketStorage;
            _capacityService = capacityService;
            _parkingService = parkingService;
            _printHelperService = printHelperService;
        }

        /// <summary>
        /// Deletes currently selected line.
        /// </summary>
        /// <param name="sale">Sale cart.</param>
        public async Task<bool> DeleteSelectedLine(Sale sale)
        {
            // Each guard returns false before any dialog is shown, so the caller treats these
            // cases as "cart not removed".
            if (!ValidateSelectedSaleLine(sale))
            {
                return false;
            }

            if (!ValidateLockedSale(sale))
            {
                return false;
            }

            if (sale.SelectedSaleLine.Locked)
            {
                return false;
            }
            // Lines that were already refunded cannot be deleted from the cart.
            if (sale.SelectedSaleLine != null && sale.SelectedSaleLine.Refunded)
            {
                return false;
            }
            // Stays false when only one line is removed, so true means the whole cart was stopped.
            bool removeCart = false;
            // Deleting the only line of a restored sale stops the whole sale rather than leaving a
            // restored sale with no lines; the StopSale result becomes the return value.
            if (sale.Restored && sale.SaleLines.Count == 1)
            {
                removeCart = await StopSale(sale);
            }
            else
            {
                var message = _localizer.Translate("ReallyRemoveSelectedLine") + " - " + sale.SelectedSaleLine?.Description;
                // Declining leaves the sale untouched and skips the refresh and totals below.
                if (!await Confirm(message))
                {
                    return false;
                }
                DeleteSaleLineService.DeleteSelectedSaleLine(sale);
            }

            // Runs on both branches, even after StopSale, so location switching and totals match
            // the new line set.
            RefreshEnableChangeLocation(sale);
            await UpdateTotals(sale);
            return removeCart;
        }

        /// <summary>
        /// Stops current sale.
        /// </summary>
        /// <param name="sale">Sale cart.</param>
        public async Task<bool> StopSale(Sale sale, bool needConfirm = true)
        {
            // An empty cart with no header info counts as already removed: it returns true without
            // a dialog and without storing anything.
            if (CheckCartIsEmpty(sale))
            {
                return true;
            }
            // needConfirm = false skips only this first question; the EFT question below is still
            // asked.
            if (needConfirm && !await Confirm(_localizer.Translate("DoYouReallyWantToRemoveTheCurrentCart")))
            {
                return false;
            }
            // Any successful EFT payment needs a second confirmation, because aborting the sale
            // does not undo a card charge.
            if (sale.Payments.Any(x => x.PaymentType.PaymentTypeCategory == PaymentTypeCategory.Eft && x.IsSuccess))
            {
                if (!await Confirm(_localizer.Translate("AbortSaleWithEFTPayment")))
                {
                    return false;
                }
                else
                {
                    // Slips are printed only after the user agrees to abort, and before the sale
                    // is marked stopped.
                    await PrintEftTickets(sale.Payments.Where(x => x.PaymentType.PaymentTypeCategory == PaymentTypeCategory.Eft && x.IsSuccess));
                }
            }

            // Both flags are set before StoreSale so the stored copy records the sale as stopped
            // and finished.
            sale.Stopped = true;
            sale.IsFinished = true;
            await _saleStorageService.StoreSale(sale);
            if (sale.ReservationId != null)
            {
                // Capacity reservations are cancelled only for normal sales; a refund sale keeps
                // its reservation.
                if (!sale.IsRefund)
                {
                    var result = await _busyService.BusyCallOnMainThread(() => _capacityService.Cancel(sale));
                    if (!result)
                    {
                        // A failed cancellation only shows a message with the reservation id, and
                        // StopSale still returns true because the sale is already stored as
                        // stopped.
                        await _dialogService.Message($"{_localizer.Translate("CapacityCancelFailed")} {sale.ReservationId}");
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Prints one slip per payment: a centred "Proof of payment" heading, an empty line, then
        /// the payment's own EFT lines. Payments with null or empty EFT lines print nothing.
        /// </summary>
        private async Task PrintEftTickets(IEnumerable<Payment> payments)
        {
            foreach (var paymentItem in payments)
            {
                if (paymentItem.EftPrintLines != null && paymentItem.EftPrintLines.Any())
                {
                    List<PrintLineBase> lines = new List<PrintLineBase>();
                    lines.Add(new PrintLineText { Center = new PrintObject { Text = "Proof of payment"} });
                    lines.Add(new PrintLineEmpty());
                    lines.AddRange(paymentItem.EftPrintLines);
                    await _printHelperService.PrintWithRetry(lines);
                }
            }
        }
        private bool CheckCartIsEmpty(Sale sale)
        {
            // True only when there are no sale lines and HasAnyInfo is false; a cart holding only
            // header info still counts as non-empty.
            return !sale.SaleLines.Any() && !sale.HasAnyInfo;
        }

        protected Task<bool> Confirm(string message)
        {
            return _dialogService.Confirm(message, _localizer.Translate("Confirmation"), _localizer.Translate("Yes"), _localizer.Translate("No"));
        }

    }
}
