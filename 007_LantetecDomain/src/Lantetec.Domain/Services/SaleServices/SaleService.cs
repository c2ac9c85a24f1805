/*
 * Applies till-side changes to a Sale: quantity changes, manual line and ticket discounts, manual
 * promotion triggers, and the line info and line edit dialogs. Most public methods share one
 * pattern: stop if ValidateLockedSale or ValidateSelectedSaleLine from BaseSaleService returns
 * false, change the sale through EditSaleLineService or DiscountEngineService, then call
 * UpdateTotals. Values that are missing are asked for through GetPercentageIfNotSet and
 * GetAmountIfNotSet, which skip the dialog when a parsable string is passed in.
 * ShowInputSaleLineAction ties these together by feeding the edit dialog's result back into
 * SetQty, ChangePrice, PercDiscount or AmountDiscount.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Extensions;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.Services;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using Lantetec.Domain.Data;
using Lantetec.Domain.Extensions;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.ViewModels;
using Lantetec.Domain.ViewModels.Dialogs;

namespace Lantetec.Domain.Services.SaleServices
{
    public class SaleService : BaseSaleService
    {
        private readonly IDialogService _dialogService;
        private readonly IGlobalState _globalState;
        private readonly ILocalizer _localizer;
        private readonly IItemRepository _itemRepository;
        private readonly CartService _cartService;
        private readonly BosApiService _bosApiService;
        private readonly CommandFactory _commandFactory;
        private readonly IRepository<PromotionSetting> _promotionSettingsRepository;
        private readonly ILogService _logService;
        private readonly IAddItemToSaleService _addItemToSaleService;
        private readonly IPromotionRepository _promotionRepository;
        private readonly IModalPageService _modalPageService;

        /// <summary>
        /// Only part of the dependencies goes to the base constructor. itemRepository, logService,
        /// addItemToSaleService, modalPageService, cartService, bosApiService and commandFactory
        /// are kept only in this class, while secondDeviceService and cardSchemaRepository go only
        /// to the base.
        /// </summary>
        public SaleService(IDialogService dialogService, IGlobalState globalState, ILocalizer localizer,
            IItemRepository itemRepository, ISecondDeviceService secondDeviceService, IRepository<PromotionSetting> promotionSettingsRepository, ILogService logService, IAddItemToSaleService addItemToSaleService,
            IRepository<CardSchema> cardSchemaRepository, IPromotionRepository promotionRepository, IModalPageService modalPageService, CartService cartService,
            BosApiService bosApiService, CommandFactory commandFactory) : base(dialogService, globalState, localizer, secondDeviceService, promotionSettingsRepository,
            promotionRepository, cardSchemaRepository)
        {
            _dialogService = dialogService;
            _globalState = globalState;
            _localizer = localizer;
            _itemRepository = itemRepository;
            _promotionSettingsRepository = promotionSettingsRepository;
            _logService = logService;
            _addItemToSaleService = addItemToSaleService;
            _promotionRepository = promotionRepository;
            _modalPageService = modalPageService;
            _cartService = cartService;
            _bosApiService = bosApiService;
            _commandFactory = commandFactory;
        }

        /// <summary>
        /// A null amount counts as 1, and any other value goes through Convert.ToInt32. "3" adds 3,
        /// and a non-numeric string throws FormatException before the line is touched.
        /// </summary>
        public async Task AddAmount(Sale sale, object amount)
        {
            if (!ValidateLockedSale(sale))
            {
                return;
            }

            if (!ValidateSelectedSaleLine(sale))
            {
                return;
            }

            EditSaleLineService.IncreaseSelectedSaleLineQty(sale, Convert.ToInt32(amount ?? 1));
            await this.UpdateTotals(sale);
        }

        public async Task<bool> SubAmount(Sale sale, object amount)
        {
            if (!ValidateLockedSale(sale))
            {
                return false;
            }

            if (!ValidateSelectedSaleLine(sale))
            {
                return false;
            }

            // A restored sale whose only line has quantity 1 is handed to CartService.StopSale
            // instead of being reduced to zero. Its result is returned without a totals update, so
            // true here means the sale was stopped.
            if (sale.Restored && sale.SaleLines.Count == 1 && sale.SelectedSaleLine.Qty == 1)
            {
                return await _cartService.StopSale(sale, true);
            }

            // As in AddAmount, null decreases by 1. RefreshEnableChangeLocation is evaluated on
            // the changed sale before the totals are recalculated.
            EditSaleLineService.DecreaseSelectedSaleLineQty(sale, Convert.ToInt32(amount ?? 1));
            RefreshEnableChangeLocation(sale);
            await this.UpdateTotals(sale);
            return false;
        }

        public async Task SetQty(Sale sale, object parameter)
        {
            if (!ValidateLockedSale(sale))
            {
                return;
            }

            if (!ValidateSelectedSaleLine(sale))
            {
                return;
            }

            // Sets an absolute quantity rather than a step. Convert.ToDecimal turns null into 0
            // and parses strings with the current culture. ShowInputSaleLineAction also calls this
            // with the quantity from the edit dialog.
            EditSaleLineService.SetSelectedSaleLineQty(sale, Convert.ToDecimal(parameter));
            RefreshEnableChangeLocation(sale);
            await this.UpdateTotals(sale);
        }

        public async Task PercDiscount(Sale sale, string parameter)
        {
            if (!ValidateLockedSale(sale))
            {
                return;
            }

            if (!ValidateSelectedSaleLine(sale))
            {
                return;
            }

            // A string such as "10" is used directly. An empty or non-integer string opens a
            // dialog limited to 0–100.
            int? percentage = await GetPercentageIfNotSet(parameter, _localizer.Translate("DiscountPercentage"));

            if (percentage != null)
            {
                DiscountEngineService.AddManualDiscount(sale, BenefitTypes.Perc, percentage.Value);
            }

            // Totals are recalculated even when the dialog was cancelled and no discount was
            // added.
            await this.UpdateTotals(sale);
        }

        public async Task ChangePrice(Sale sale, object parameter)
        {
            if (!ValidateLockedSale(sale))
            {
                return;
            }

            if (!ValidateSelectedSaleLine(sale))
            {
                return;
            }

            // The dialog's upper limit is the line's current price. For example, a price of 12.50
            // allows entries from 0 to 12.50. A parsable parameter string skips both the dialog
            // and that limit.
            decimal? price = await GetAmountIfNotSet(parameter, _localizer.Translate("NewPrice"), sale.SelectedSaleLine.Price);

            if (price != null)
            {
                // ForAmount sets the line to the entered price, unlike AmountDiscount below, which
                // uses BenefitTypes.Amount.
                DiscountEngineService.AddManualDiscount(sale, BenefitTypes.ForAmount, price.Value);
            }

            await this.UpdateTotals(sale);
        }

        public async Task AmountDiscount(Sale sale, object parameter)
        {
            if (!ValidateLockedSale(sale))
            {
                return;
            }

            if (!ValidateSelectedSaleLine(sale))
            {
                return;
            }

            // The line price is also the dialog's upper limit for an amount discount.
            decimal? amount = await GetAmountIfNotSet(parameter, _localizer.Translate("AmountDiscount"), sale.SelectedSaleLine.Price);

            if (amount != null)
            {
                DiscountEngineService.AddManualDiscount(sale, BenefitTypes.Amount, amount.Value);
            }

            await this.UpdateTotals(sale);
        }

        /// <summary>
        /// Ticket-wide discounts check only the lock, because they do not depend on a selected
        /// line.
        /// </summary>
        public async Task PercTicketDiscount(Sale sale, object parameter)
        {
            if (!ValidateLockedSale(sale))
            {
                return;
            }

            int? percentage = await GetPercentageIfNotSet(parameter, _localizer.Translate("TicketPercentageDiscount"));

            if (percentage != null)
            {
                DiscountEngineService.AddManualTicketDiscount(sale, BenefitTypes.Perc, percentage.Value);

                // Uses the first stored promotion settings row, or null when the repository is
                // empty.
                var promotionsSettings = _promotionSettingsRepository.GetAll().FirstOrDefault()?.ToDomain();
                var posPromotions = this.GetSalePromotions();

                // The discount engine runs again over the whole sale only when a ticket discount
                // was actually added, using the current promotions and settings.
                DiscountEngineService.ApplyDiscounts(sale, posPromotions, promotionsSettings);
            }

            await this.UpdateTotals(sale);
        }

        public async Task AmountTicketDiscount(Sale sale, object parameter)
        {
            if (!ValidateLockedSale(sale))
            {
                return;
            }

            // The dialog's upper limit is the sale's current TotalAmount, not a line price.
            decimal? amount = await GetAmountIfNotSet(parameter, _localizer.Translate("TicketAmountDiscount"), sale.TotalAmount);

            if (amount != null)
            {
                DiscountEngineService.AddManualTicketDiscount(sale, BenefitTypes.Amount, amount.Value);

                var promotionsSettings = _promotionSettingsRepository.GetAll().FirstOrDefault()?.ToDomain();
                var posPromotions = this.GetSalePromotions();

                DiscountEngineService.ApplyDiscounts(sale, posPromotions, promotionsSettings);
            }
            await this.UpdateTotals(sale);
        }

        public async Task PromotionManualAction(Sale sale, string parameter)
        {
            var action = parameter;

            // A manual-action code that is already on the sale as a trigger barcode is rejected
            // with a message.
            if (sale.Triggers.Any(t => t.Barcode == action))
            {
                await _dialogService.MessageTranslated("PromotionAlreadySet", "Message", "OK");
                return;
            }

            // On a ticketing POS, the sale may carry at most one trigger of any kind.
            if (_globalState.SolutionConfig.IsTicketingPOS)
            {
                if (sale.Triggers.Any())
                {
                    await _dialogService.MessageTranslated("PromotionAlreadySet", "Message", "OK");
                    return;
                }
            }

            // Takes the first active promotion that has a ManualAction trigger with this barcode.
            // If several match, the order returned by GetAllActive decides.
            var promotion = _promotionRepository.GetAllActive().FirstOrDefault(p => p.PromotionTriggers.Any(t => t.TriggerType == TriggerType.ManualAction && t.Barcode == action));

            if (promotion is null)
            {
                await _dialogService.MessageTranslated("PromotionNoActive", "Message", "OK");
                return;
            }

            string input = null;

            // Cancelling the barcode dialog aborts without adding a trigger. Without AskBarcode,
            // the trigger's Input stays null.
            if (promotion.AskBarcode)
            {
                var result = await _modalPageService.ShowBarcodeInputDialog();

                if (!result.DialogResultSuccess)
                {
                    return;
                }

                input = result.Value;
            }

            // The trigger is keyed by the action code, so a repeated call with the same code is
            // stopped by the check at the top.
            sale.Triggers.Add(new SaleTrigger() { Barcode = action, TriggerType = TriggerTypes.ManualAction, Input = input });
            await this.UpdateTotals(sale);
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. The trigger is added only when the
        /// barcode belongs to one of the sale's promotions. True means the barcode was used as a
        /// trigger. Totals are not recalculated here.
        /// </summary>
        public Task<bool> ProcessPromotionTriggerBarcode(string barcode, Sale viewModel)
        {
            var posPromotions = GetSalePromotions();

            if (DiscountEngineService.IsBarcodePromotionTrigger(barcode, posPromotions))
            {
                DiscountEngineService.AddBarcodeTrigger(viewModel, barcode);
                return Task.FromResult(true);
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// Only displays information, so the lock is not checked.
        /// </summary>
        public async Task ShowSaleLineInfo(Sale sale)
        {
            if (!ValidateSelectedSaleLine(sale))
            {
                return;
            }

            if (sale.PosTicketOrderInfo?.IsOfflineOrder ?? false)
            {
                await _dialogService.MessageTranslated("NotSupported", "Message", "OK");
                return;
            }

            // Looks up the item by the line's ItemId. An unknown item ends the method silently.
            var domainItem = _itemRepository.Get(sale.SelectedSaleLine.ItemId);
            var item = domainItem?.ToDomain();
            if (item == null)
            {
                return;
            }

            var saleLineInfoViewModel = new SaleLineInfoViewModel(item, _bosApiService,
                _globalState.LocationId, _globalState.FallbackPriceLine, sale.PriceLineId, sale.SelectedSaleLine.ItemVariantId, _globalState.SaleChannelId,
                sale.SelectedSaleLine.Barcode, _localizer, _logService, _commandFactory);
            await _dialogService.ShowModalPage(saleLineInfoViewModel);
        }

        /// <summary>
        /// Ticket lines are re-added through AddItemToSale. Other lines open an edit dialog whose
        /// result is applied through this class's own methods.
        /// </summary>
        public async Task ShowInputSaleLineAction(Sale sale)
        {
            if (!ValidateLockedSale(sale))
            {
                return;
            }

            if (!ValidateSelectedSaleLine(sale))
            {
                return;
            }

            // For an offline ticket order, a line without a loaded Item cannot be edited.
            var ticketOrderPaidItem = sale.PosTicketOrderInfo?.IsOfflineOrder ?? false;
            if (ticketOrderPaidItem && sale.SelectedSaleLine.Item == null)
            {
                await _dialogService.MessageTranslated("NotSupported", "Message", "OK");
                return;
            }

            if (sale.SelectedSaleLine.TicketDetails != null)
            {
                var itemNumber = sale.SelectedSaleLine.ItemNumber;
                // When the ticket belongs to a package, the item is looked up by PackageId.
                // Otherwise the line's own Item is used, falling back to a lookup by ItemNumber.
                var item = sale.SelectedSaleLine.TicketDetails?.PackageDetails?.PackageId != null
                    ? _itemRepository.GetByItemNumber(sale.SelectedSaleLine.TicketDetails.PackageDetails.PackageId.ToString())?.ToDomain()
                    : (sale.SelectedSaleLine.Item ?? _itemRepository.GetByItemNumber(itemNumber)?.ToDomain());
                
                // An unknown item is logged as a warning with the line's ItemId, and the sale
                // stays unchanged.
                if (item is null)
                {
                    _logService.Warning(this, $"Unknown item {sale.SelectedSaleLine.ItemId}");
                    return;
                }

                await _addItemToSaleService.AddItemToSale(item, sale, null, true);
                await this.UpdateTotals(sale);

                return;
            }

            SaleLineInputDialogViewModel dialogVm = null;
            
            // Locked lines return without any message.
            if (sale.SelectedSaleLine.Locked)
            {
                return;
            }

            // The dialog edits a copy, so cancelling leaves the real line untouched. Confirmed
            // values are applied afterwards through the public methods.
            var saleLine = sale.SelectedSaleLine.Copy();
            // Fill discounts fields with correct values
            saleLine.FillDiscountValues();
            // Edit sale line
            dialogVm = new SaleLineInputDialogViewModel(saleLine, _localizer);

            try
            {
                var result = await _dialogService.ShowModalPage(dialogVm);

                if (!result.DialogResultSuccess)
                {
                    return;
                }

                // ToDelete removes the line through CartService, and any quantity or discount
                // values in the result are ignored.
                if (result.ToDelete)
                {
                    await _cartService.DeleteSelectedLine(sale);
                }
                else
                {
                    // Quantity is set first, then at most one discount is applied. Price after
                    // discount takes precedence over percentage, and percentage over amount. The
                    // values are strings, so the helpers parse them without a dialog unless they
                    // are unparsable. Each call repeats the validations and its own UpdateTotals.
                    await SetQty(sale, result.SaleLine.Qty);

                    if (!string.IsNullOrEmpty(result.SaleLine.PriceAfterDiscount))
                    {
                        await ChangePrice(sale, result.SaleLine.PriceAfterDiscount);
                    }
                    else if (!string.IsNullOrEmpty(result.SaleLine.PercentageDiscount))
                    {
                        await PercDiscount(sale, result.SaleLine.PercentageDiscount);
                    }
                    else if (!string.IsNullOrEmpty(result.SaleLine.AmountCurrencyDiscount))
                    {
                        await AmountDiscount(sale, result.SaleLine.AmountCurrencyDiscount);
                    }
                }

                // Exceptions from the dialog or the follow-up calls are caught and end the method.
                // Changes already applied by then remain on the sale.
                await this.UpdateTotals(sale);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Only a non-blank string that parses as an int skips the dialog; for example, "15"
        /// returns 15. A boxed number or unparsable text opens the dialog, with default 0 and a
        /// range of 0–100. Cancelling returns null. A parsed value is not range-checked.
        /// </summary>
        private async Task<int?> GetPercentageIfNotSet(object parameter, string title)
        {
            if (!string.IsNullOrWhiteSpace(parameter as string) && int.TryParse(parameter as string, out var percentage))
            {
                return percentage;
            }

            var result = await _dialogService.GetIntInput(title, "", defaultValue: 0, minValue: 0, maxValue: 100);
            return result.Success ? result.Value : (int?)null;
        }

        private async Task<decimal?> GetAmountIfNotSet(object parameter, string title, decimal maxAmount)
        {
            if (!string.IsNullOrWhiteSpace(parameter as string) && decimal.TryParse(parameter as string, out var amount))
            {
                return amount;
            }

            // Mirrors GetPercentageIfNotSet for decimals. decimal.TryParse uses the current
            // culture, so whether "12.50" or "12,50" parses depends on it. The dialog allows 0 to
            // maxAmount with 2 decimal places.
            var result = await _dialogService.GetDecimalInput(title, "", defaultValue: 0, minValue: 0, maxValue: maxAmount, decimalPlaces: 2);

            return result.Success ? result.Value : (decimal?)null;
        }
    }
}
