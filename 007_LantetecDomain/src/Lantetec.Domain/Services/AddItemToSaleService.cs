/*
 * Adds catalogue items to a point-of-sale Sale as SaleLine objects, asking the operator through
 * dialogs and modal pages for whatever an item needs before a line is built: a variant, form
 * answers, a typed price, a choice between barcode prices, timeslots, variant quantities and meal
 * choices. AddItemToSale is the entry point: it sends TGI items to AddTgiItemToSale and other
 * items through AddItemToSaleInternal, then merges the result into a matching line or appends it,
 * and adds related and package-deposit items by calling itself through HandleRelatedItem. A
 * cancelled dialog or missing data returns null; when that happens in a later step, such as a
 * related item, the main line is already in the sale. Paths that add lines end in Refresh, which
 * selects the last line and raises SaleLineAdded on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base;
using Alvono.Base.Common.Enums;
using Alvono.Base.PosTicket;
using Lantetec.Domain.Data;
using Lantetec.Domain.Enums;
using Lantetec.Domain.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Models;
using Lantetec.Domain.Services;
using Lantetec.Domain.ViewModels.Dialogs;
using Lantetec.Domain.ViewModels;
using Alvono.Base.Extensions;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels;
using Alvono.Forms.ViewModels.Modal;
using VeltaZa.Common.Models.VeltaZa.Enums;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using PackageDeposit = Lantetec.Domain.Data.PackageDeposit;
using ItemFormField = Lantetec.Domain.Data.ItemFormField;
using ItemFormSchema = Lantetec.Domain.Data.ItemFormSchema;
using ItemSubGroup = Lantetec.Domain.Data.Partial.ItemSubGroup;
using Item = Lantetec.Domain.Data.Partial.Item;

namespace Lantetec.Domain.Services
{
    /// <summary>
    /// Keeps no per-sale state of its own: every method works on the Sale passed in and reads
    /// location, price line, sale channel and grouping settings from _globalState at call time.
    /// </summary>
    public class AddItemToSaleService : IAddItemToSaleService
    {
        private readonly ILogService _logService;
        private readonly ILocalizer _localizer;
        private readonly IDialogService _dialogService;
        private readonly IItemRepository _itemRepository;
        private readonly IMainThreadService _mainThreadService;
        private readonly INavigationService _navigationService;
        private readonly IRepository<Currency> _currencyRepository;
        /// <summary>
        /// Supplies LocationId, FallbackPriceLine, SaleChannelId and GroupSaleLines for price
        /// lookups and line creation, and receives IsEnabledChangeLocation from
        /// RefreshEnableChangeLocation.
        /// </summary>
        private readonly IGlobalState _globalState;
        private readonly IItemFormSchemaRepository _itemFormSchemaRepository;
        /// <summary>
        /// Shows the form-field input and the variant quantity dialog used by SelectFormData and
        /// SelectVariants.
        /// </summary>
        private readonly FormService _formService;
        private readonly IRepository<ItemSubGroup> _itemSubgroupRepository;
        /// <summary>
        /// Shows the timeslot dialog and the meal quantity dialog.
        /// </summary>
        private readonly IModalPageService _modalPageService;
        private readonly CommandFactory _commandFactory;
        private readonly IRepository<PackageDeposit> _packageDepositRepository;
        /// <summary>
        /// Subgroup Number that GetInvoiceItem searches for.
        /// </summary>
        private const long _invoiceItemSubGroupNumber = 2;

        public AddItemToSaleService(
            ILogService logService,
            ILocalizer localizer,
            IDialogService dialogService,
            IItemRepository itemRepository,
            IMainThreadService mainThreadService,
            ICapacityService capacityService,
            INavigationService navigationService,
            IRepository<Currency> currencyRepository,
            IGlobalState globalState,
            IItemFormSchemaRepository itemFormSchemaRepository,
            FormService formService,
            IRepository<ItemSubGroup> itemSubgroupRepository,
            IModalPageService modalPageService,
            CommandFactory commandFactory, IRepository<PackageDeposit> packageDepositRepository)
        {
            _logService = logService;
            _localizer = localizer;
            _dialogService = dialogService;
            _itemRepository = itemRepository;
            _mainThreadService = mainThreadService;
            _navigationService = navigationService;
            _currencyRepository = currencyRepository;
            _globalState = globalState;
            _itemFormSchemaRepository = itemFormSchemaRepository;
            _formService = formService;
            _itemSubgroupRepository = itemSubgroupRepository;
            _modalPageService = modalPageService;
            _commandFactory = commandFactory;
            _packageDepositRepository = packageDepositRepository;
        }

        /// <summary>
        /// Finds the first subgroup whose Number equals _invoiceItemSubGroupNumber, then the first
        /// item in that subgroup. If either lookup finds nothing it logs a warning, shows the
        /// translated InvoiceItemNotExists message and returns null, so callers must check the
        /// result before using it.
        /// </summary>
        public async Task<Item> GetInvoiceItem()
        {
            // With several subgroups carrying the same number, only the first returned by the
            // repository is used.
            var invoiceItemSubGroup = _itemSubgroupRepository.GetAll(g => g.Number == _invoiceItemSubGroupNumber)
                .FirstOrDefault();

            if (invoiceItemSubGroup == null)
            {
                _logService.Warning(this, $"Invoice subgroup does not exist, number {_invoiceItemSubGroupNumber}");
                await _dialogService.Message(_localizer.Translate("InvoiceItemNotExists"), "", "");
                return null;
            }

            var invoiceitem = _itemRepository.GetFirstFromSubGroup(invoiceItemSubGroup.ItemSubGroupId);

            if (invoiceitem == null)
            {
                _logService.Warning(this,
                    $"Invoice item does not exist, subgroup id {invoiceItemSubGroup.ItemSubGroupId}");
                await _dialogService.Message(_localizer.Translate("InvoiceItemNotExists"), "", "");
                return null;
            }

            return invoiceitem;
        }

        /// <summary>
        /// Returns the line that now holds the item, which may be an older line whose quantity was
        /// raised, or null if anything was cancelled or not found. A non-null price skips the price
        /// lookup in AddItemToSaleInternal, though an AskPrice item still replaces it with the
        /// typed value; editing matters only for TGI items.
        /// </summary>
        public async Task<SaleLine> AddItemToSale(SaleItem item, Sale sale, string barcode, bool editing = false,
            SaleItemPrice price = null)
        {
            // TGI items skip quick adding, grouping, related items and package deposits below.
            if (item.ItemType == ItemType.TGI)
            {
                return await AddTgiItemToSale(item, sale, editing);
            }

            // TGI items do not support quick adding, no form, no weight or price, no variant, no price change, etc.
            if (!item.HasForm && !item.AskWeight && !item.AskPrice &&
                sale.SaleLines.LastOrDefault() == sale.SelectedSaleLine &&
                sale.SelectedSaleLine != null && sale.SelectedSaleLine.ItemId == item.ItemId &&
                item.ItemVariants.Any() == false &&
                string.IsNullOrEmpty(sale.SelectedSaleLine.Remark))
            {
                // Taken only when the selected line is also the last line, is for the same item,
                // has no remark, and the item needs no form, weight, price or variant. Scanning
                // the same plain item twice in a row thus gives one line with quantity 2. Related
                // and deposit items are not added again on this path, and Refresh is not called.
                EditSaleLineService.IncreaseSelectedSaleLineQty(sale, 1);
                return sale.SelectedSaleLine;
            }

            SaleItemVariant variant = null;

            if (item.ItemVariants.Any())
            {
                // One variant is taken without asking; a cancelled choice returns before anything
                // changes in the sale.
                variant = await SelectVariant(item.ItemVariants);

                if (variant == null)
                {
                    return null;
                }
            }

            // Taken from the global setting and possibly switched off below for this one line.
            var groupSaleLines = _globalState.GroupSaleLines;

            // The new index is one more than the highest existing SaleLineIndex: with indexes 1, 2
            // and 5 the new line gets 6.
            var saleLine = await AddItemToSaleInternal(
                sale.SaleLines.MaxOrDefault(sl => sl.SaleLineIndex) + 1,
                item, variant, sale, barcode, price);

            if (saleLine == null)
            {
                return null;
            }

            if ((saleLine.FormData != null && saleLine.FormData.Count > 0) ||
                (saleLine.FormDataPerUnit != null && saleLine.FormDataPerUnit.Count > 0) ||
                !string.IsNullOrEmpty(saleLine.Remark))
            {
                // If sale line has form data we do not allow grouping because of potentially different form data
                // We stop grouping if remark exists
                groupSaleLines = false;
            }

            SaleLine existingSaleLine = null;

            // The search covers every line, not only the selected one, and the first match wins. A
            // match needs the same item, the same variant code (or no code and no variant),
            // exactly the same price and no remark, so the same item at a changed price becomes a
            // separate line.
            if (groupSaleLines)
            {
                // Grouping, we add quantity to selected sale line
                existingSaleLine = sale.SaleLines.FirstOrDefault(x =>
                    x.ItemId == item.ItemId &&
                    (((string.IsNullOrEmpty(x.VariantCode) && variant == null) ||
                      (variant != null && x.VariantCode == variant.Code))) &&
                    x.Price == saleLine.Price &&
                    string.IsNullOrEmpty(x.Remark));
            }

            if (existingSaleLine == null)
            {
                // No existing sale line with same qty and price, add sale line
                sale.SaleLines.Add(saleLine);
                // A new line becomes the selected one before Refresh re-selects the last line.
                sale.SelectedSaleLine = saleLine;
            }
            else
            {
                // Existing sale line with same qty and price, change qty
                existingSaleLine.Qty += saleLine.Qty;
                // Pointing saleLine at the merged line makes related items attach to it and makes
                // it the returned value. Example: an existing line with Qty 2 plus a new line with
                // Qty 1 gives Qty 3, and the new line object is dropped.
                saleLine = existingSaleLine;
            }

            // Refresh selects the last line, which after a merge need not be the merged line.
            Refresh(sale);

            if (item.RelatedItemId != null)
            {
                // The related item is added through a recursive AddItemToSale, so its own related
                // items and deposits are added as well.
                if (!await HandleRelatedItem(item.RelatedItemId.Value, saleLine, sale))
                {
                    return null;
                }
            }

            if (item.PackageDepositId.HasValue)
            {
                // The deposit is added as an ordinary item identified by deposit.ItemId, priced at
                // deposit.Amount instead of its own price.
                var deposit = _packageDepositRepository.Find(item.PackageDepositId.Value);
                if (deposit == null)
                {
                    _logService.Error(this, $"Package deposit {item.PackageDepositId.Value} for item {item.ItemId} not found");
                    await _dialogService.MessageTranslated("PackageDepositNotFound", "Message", "OK");
                    return null;
                }

                if (!await HandleRelatedItem(deposit.ItemId, saleLine, sale, deposit.Amount))
                {
                    return null;
                }
            }

            return saleLine;
        }

        /// <summary>
        /// Adds the item with id relatedItemId as its own line, links it to saleLine, and returns
        /// false if the item is missing or the recursive add returns null. A given price replaces
        /// the related item's normal price lookup.
        /// </summary>
        protected async Task<bool> HandleRelatedItem(long relatedItemId, SaleLine saleLine, Sale sale,
            decimal? price = null)
        {
            var relatedItem = _itemRepository.Get(relatedItemId);
            if (relatedItem == null)
            {
                _logService.Warning(this, $"Related item {relatedItemId} for item {saleLine.ItemId} not found");
                await _dialogService.MessageTranslated("RelatedItemNotFound", "Message", "OK");
                return false;
            }

            var relatedSaleLine =
                await AddItemToSale(relatedItem.ToDomain(), sale, null, price: price is null ? null : new SaleItemPrice {Price = price.Value});

            if (relatedSaleLine == null)
            {
                return false;
            }

            saleLine.RelatedSaleLine = relatedSaleLine;
            relatedSaleLine.IsRelatedSaleLine = true;
            // The related line is locked, excluded from discounts and flagged so it follows its
            // parent line.
            relatedSaleLine.Locked = true;
            relatedSaleLine.AllowDiscount = false;
            // The recursive add called Refresh, which selected the related line as the last line,
            // so the parent line is selected again here.
            sale.SelectedSaleLine = saleLine;
            return true;
        }

        /// <summary>
        /// Changing location is allowed only while the sale has no lines; Refresh calls this on the
        /// main thread after a line was added.
        /// </summary>
        protected void RefreshEnableChangeLocation(Sale sale)
        {
            var enableChangeLocation = sale.SaleLines.Count == 0;

            if (_globalState != null)
            {
                _globalState.IsEnabledChangeLocation = enableChangeLocation;
            }
        }

        /// <summary>
        /// Only items with TicketInfo and a CapacityItemId count as capacity items; these need a
        /// timeslot before they can be sold.
        /// </summary>
        protected bool IsCapacityItem(SaleItem item)
        {
            if (item.TicketInfo != null)
            {
                return item.TicketInfo.CapacityItemId.HasValue;
            }

            return false;
        }

        /// <summary>
        /// Builds one SaleLine without adding it to the sale. It collects form answers, then a
        /// typed price, then a barcode price choice, creates the line and applies form option
        /// surcharges. A cancelled dialog or an InvalidOperationException from line creation
        /// returns null.
        /// </summary>
        protected async Task<SaleLine> AddItemToSaleInternal(int lineIndex, SaleItem item,
            SaleItemVariant variant,
            Sale sale, string barcode,
            SaleItemPrice price = null)
        {
            // Lines built here never get a timeslot; timeslots are handled only in
            // AddTgiItemToSale.
            SaleTimeslot timeslot = null;
            List<PosTicketFormData> formData = new();
            decimal priceChange = 0;

            if (item.HasForm)
            {
                (formData, priceChange) = await SelectFormData(item);

                // SelectFormData returns a null list only when the operator cancels the form; an
                // item without form fields gets an empty list and continues.
                if (formData == null)
                {
                    return null;
                }
            }

            if (item.AskPrice)
            {
                // The calculator starts at 0 and limits input to AskPriceMin..AskPriceMax with two
                // decimals, defaulting to 0..9999 when the limits are not set. The typed price
                // replaces any price passed in.
                var result = await GetDecimalInputWithCalculator(item.Name, "", _localizer.Translate("EnterPrice"),
                    decimal.Zero,
                    item.AskPriceMin ?? 0,
                    item.AskPriceMax ?? 9999, 2);

                if (!result.Success)
                {
                    return null;
                }

                price = new SaleItemPrice
                {
                    Price = result.Value,
                    WasAsked = true
                };
            }

            decimal qty = decimal.One;

            // Prices are looked up only when neither the caller nor the AskPrice prompt supplied
            // one.
            if (price == null)
            {
                // Sorting by price and then barcode lists the cheapest option first in the
                // selection dialog.
                var prices = SaleItemPriceService
                    .GetPrices(item.ItemPrices, _globalState.LocationId, _globalState.FallbackPriceLine,
                        sale.PriceLineId, _globalState.SaleChannelId, barcode,
                        variantId: variant?.ItemVariantId)
                    .OrderBy(p => p.Price).ThenBy(p => p.Barcode).ToList();

                // The operator is asked only when there are several prices that differ in amount
                // and also come from different barcodes. Example: 1.50 for barcode A and 2.00 for
                // barcode B opens the dialog; several amounts under one barcode, or one amount
                // under several barcodes, leave price null and pass null to CreateSaleLine.
                if (prices.Count > 1)
                {
                    if (prices.Select(p => p.Price).Distinct().Count() > 1)
                    {
                        if (prices.Select(p => p.Barcode).Distinct().Count() > 1)
                        {
                            var result = await _dialogService
                                .Select(prices, p => p.Barcode + " " + p.Price.ToString("F"), null,
                                    _localizer.Translate("SelectPrice"));
                            if (!result.Success)
                            {
                                return null;
                            }

                            price = result.Value;
                            // Marks the price as chosen by the operator.
                            price.WasSelected = true;
                        }
                    }
                }
            }

            SaleLine saleLine = null;
            try
            {
                saleLine = SaleLineCreateService.CreateSaleLine(
                    item, lineIndex, _globalState.LocationId, _globalState.FallbackPriceLine,
                    sale.PriceLineId, _globalState.SaleChannelId,
                    null, barcode, variant, price, qty,
                    null, null, timeslot);
            }
            catch (InvalidOperationException e)
            {
                _logService.Exception(this, e, false,
                    message: $"Invalid operation: {e.Message} for item {item.ItemId}");
                _dialogService.ToastShort(_localizer.Translate(e.Message));
                return null;
            }

            // Option surcharges are added after the line's price is set. Example: a line priced
            // 10.00 with a form option costing 1.50 ends at 11.50.
            saleLine.FormData = formData;
            saleLine.Price += priceChange;

            try
            {
                // A failure to parse the item description is logged and ignored, so the line is
                // still returned.
                SaleLineContentService.ParseContent(item.Description, saleLine);
            }
            catch (Exception e)
            {
                _logService.Exception(this, e, false, message: "ParseContent");
            }

            return saleLine;
        }

        /// <summary>
        /// Shows a calculator dialog as a modal page and returns its success flag and value. An
        /// empty okText or cancelText is replaced by the translated OK or Cancel text.
        /// </summary>
        public async Task<DialogResult<decimal>> GetDecimalInputWithCalculator(string title,
            string placeHolder = "",
            string dialogTitle = null,
            decimal defaultValue = 0,
            decimal minValue = 0,
            decimal maxValue = 9999,
            int decimalPlaces = 2,
            string okText = "",
            string cancelText = "")
        {
            var dvm = new CalculatorInputDialogViewModel(_localizer, _navigationService, _commandFactory)
            {
                Title = title,
                Placeholder = placeHolder,
                DialogTitle = dialogTitle ?? string.Empty,
                DefaultValue = defaultValue,
                MinValue = minValue,
                MaxValue = maxValue,
                DecimalPlaces = decimalPlaces,
            };

            if (okText == "")
            {
                dvm.OkText = _localizer.Translate("OK");
            }

            if (cancelText == "")
            {
                dvm.CancelText = _localizer.Translate("Cancel");
            }

            var dialog = await _navigationService.ShowModalPage(dvm);

            // Value is copied even when the dialog was cancelled, so callers must check Success
            // before reading it.
            return new DialogResult<decimal>
            {
                Success = dialog.DialogResultSuccess,
                Value = dialog.Result
            };
        }

        /// <summary>
        /// Adds tickets for a TGI item. An item without components gets one line per chosen
        /// variant, all for the same timeslot; a package with components gets one line per
        /// component for each chosen variant, with a share of the package price. Existing lines are
        /// updated to the new quantities or deleted when set to zero. Returns the last line in the
        /// sale rather than a particular created line, or null on cancel or missing data.
        /// </summary>
        protected async Task<SaleLine> AddTgiItemToSale(SaleItem item, Sale sale, bool editing)
        {
            var newSaleLines = new List<SaleLine>();
            // Incremented for each line created below, so new lines get consecutive indexes after
            // the current highest.
            var lineIndex = sale.SaleLines.MaxOrDefault(sl => sl.SaleLineIndex) + 1;

            if (!item.ItemComponents.Any())
            {
                SaleTimeslot timeslot = null;

                if (editing)
                {
                    // When editing, the timeslot of the selected line is reused and no timeslot
                    // dialog is shown.
                    timeslot = sale.SelectedSaleLine?.Timeslot;
                }

                DateTime? date = null;


                // Only capacity items need a timeslot; its start date is then the base date for
                // the variant price lookup.
                if (IsCapacityItem(item) && !editing)
                {
                    timeslot = await SelectTimeslot(item, date, null);

                    if (timeslot == null)
                    {
                        return null;
                    }

                    date = timeslot.Start.Date;
                }

                // Returns a dictionary keyed by variant id whose value is null for a variant
                // without a price.
                var prices = SaleItemPriceService.GetVariantPrices(
                    item.ItemPrices,
                    item.ItemVariants,
                    _globalState.LocationId, _globalState.FallbackPriceLine,
                    sale.PriceLineId, _globalState.SaleChannelId, baseDate: date);

                // Stops when no variant has any price, before anything in the sale changes.
                if (!prices.Any(p => p.Value != null))
                {
                    _logService.Information(this, $"No variant prices for item {item.ItemId}");
                    await _dialogService.Message("No price", "", "");
                    return null;
                }

                // This query is deferred, so each later use sees the current line list. It matches
                // lines of this item in the same timeslot (both timeslot ids null when there is
                // none) that are not part of a package.
                var existingSaleLines = sale.SaleLines.Where(sl =>
                    sl.ItemId == item.ItemId &&
                    sl.TicketDetails.TimeslotId == timeslot?.TimeslotId &&
                    sl.TicketDetails.PackageDetails == null);

                // The variant dialog is prefilled with the quantities of existing lines and
                // limited by the timeslot's available capacity.
                var saleItemVariantResult =
                    await SelectVariants(item, existingSaleLines, prices, timeslot?.AvailableCapacity, timeslot);

                if (saleItemVariantResult == null)
                {
                    return null;
                }

                // Dialog quantities are totals, not additions. Example: an existing line for a
                // variant with Qty 2 set to 3 in the dialog becomes Qty 3; set to 0, the line is
                // unlocked and then deleted.
                foreach (var selectedVariant in saleItemVariantResult.SaleItemVariants)
                {
                    var existingSaleLine = existingSaleLines.FirstOrDefault(sl =>
                        sl.ItemVariantId == selectedVariant.ItemVariantId);
                    if (existingSaleLine != null)
                    {
                        if (selectedVariant.Quantity == 0)
                        {
                            existingSaleLine.Locked = false;
                            DeleteSaleLineService.DeleteSaleLine(sale, existingSaleLine);
                        }
                        else
                        {
                            existingSaleLine.Qty = selectedVariant.Quantity;
                        }

                        continue;
                    }

                    // A variant left at zero with no existing line creates nothing.
                    if (selectedVariant.Quantity == 0)
                    {
                        continue;
                    }

                    var createdSaleLine = SaleLineCreateService.CreateSaleLine(item,
                        lineIndex++,
                        _globalState.LocationId, _globalState.FallbackPriceLine,
                        sale.PriceLineId, _globalState.SaleChannelId,
                        null, null,
                        selectedVariant, prices[selectedVariant.ItemVariantId], selectedVariant.Quantity,
                        timeslot: timeslot);

                    // Ticket lines are locked as soon as they are created.
                    createdSaleLine.Locked = true;

                    newSaleLines.Add(createdSaleLine);
                }


                // New lines are added only after the loop, so the deferred query above sees only
                // older lines while matching.
                foreach (var newSaleline in newSaleLines)
                {
                    sale.SaleLines.Add(newSaleline);
                }

                // Runs the query again, now materialised, so it includes the new lines for meal
                // assignment.
                existingSaleLines = sale.SaleLines.Where(sl =>
                    sl.ItemId == item.ItemId &&
                    sl.TicketDetails.TimeslotId == timeslot?.TimeslotId &&
                    sl.TicketDetails.PackageDetails == null).ToList();

                var meals = 0;

                foreach (var s in existingSaleLines)
                {
                    // meals accumulates the value FillMeals returns for each line and is passed as
                    // the running offset to the next line.
                    meals += saleItemVariantResult.FillMeals(s, meals);
                }
            }
            else // Has item components
            {
                // Timeslots are chosen once, from the components of the first variant, and reused
                // for the components of every variant below.
                var firstVariant = item.ItemVariants.FirstOrDefault();

                var itemComponents = item.ItemComponents
                    .Where(c => c.MasterItemVariantId == firstVariant.ItemVariantId).ToList();

                DateTime? date = null;

                if (itemComponents.Count == 1)
                {
                    _logService.Warning(this, $"Item {item.ItemId} has only one component");
                }

                // Holds the chosen timeslot per component item id; non-capacity components have no
                // entry.
                var selectedTimeslots = new Dictionary<long, SaleTimeslot>();

                int? capacity = null;

                foreach (var component in itemComponents)
                {
                    var componentItem = _itemRepository.Get(component.ComponentItemId)?.ToDomain();

                    if (componentItem == null)
                    {
                        _logService.Information(this, $"ComponentItem {component.ComponentItemId} unknown");
                        await _dialogService.Message("Invalid component", "", "");
                        return null;
                    }

                    if (IsCapacityItem(componentItem))
                    {
                        SaleTimeslot selectedTimeslot = null;

                        // When editing, the timeslot is taken from an existing package line for
                        // the same package number and component item; if none matches, a warning
                        // is logged and a null timeslot is stored.
                        if (editing)
                        {
                            var saleLine = sale.SaleLines.FirstOrDefault(sl =>
                                sl.TicketDetails?.PackageDetails != null &&
                                sl.TicketDetails.PackageDetails.PackageId.ToString() == item.Number &&
                                sl.ItemId == componentItem.ItemId);

                            if (saleLine != null)
                            {
                                selectedTimeslot = saleLine.Timeslot;
                            }
                            else
                            {
                                _logService.Warning(this, $"Failed to match timeslot for edited item {item.ItemId}");
                            }
                        }
                        else
                        {
                            // date is still null here, so each timeslot dialog opens at today. A
                            // PackageTimeslotGroupId of 99 is sent as null, any other value as it
                            // is.
                            selectedTimeslot = await SelectTimeslot(componentItem, date,
                                component.PackageTimeslotGroupId != 99 ? component.PackageTimeslotGroupId : null);

                            if (selectedTimeslot == null)
                            {
                                return null;
                            }
                        }

                        selectedTimeslots.Add(component.ComponentItemId, selectedTimeslot);

                        // capacity becomes the smallest available capacity over the chosen
                        // timeslots: slots with 12 and 5 free seats give 5.
                        if (selectedTimeslot != null &&
                            (!capacity.HasValue || capacity.Value > selectedTimeslot.AvailableCapacity))
                        {
                            capacity = selectedTimeslot.AvailableCapacity;
                        }
                    }
                }

                // The package date is the earliest start among chosen timeslots, including its
                // time of day, or null when no timeslot was chosen.
                date = selectedTimeslots.Where(t => t.Value?.Start != null).OrderBy(t => t.Value.Start).FirstOrDefault().Value?.Start;

                var prices = SaleItemPriceService.GetVariantPrices(
                    item.ItemPrices,
                    item.ItemVariants,
                    _globalState.LocationId, _globalState.FallbackPriceLine,
                    sale.PriceLineId, _globalState.SaleChannelId, baseDate: date);

                if (!prices.Any(p => p.Value != null))
                {
                    _logService.Information(this, $"No variant prices for item {item.ItemId}");
                    await _dialogService.Message("No price", "", "");
                    return null;
                }

                // Deferred query for existing lines of this package on the same date, across all
                // its component items.
                var existingSaleLines = sale.SaleLines.Where(sl =>
                    sl.TicketDetails?.PackageDetails != null &&
                    sl.TicketDetails.PackageDetails.PackageId.ToString() == item.Number &&
                    sl.TicketDetails.PackageDetails.Date == date);

                // No timeslot is passed, so the dialog title shows only the item name.
                var saleItemVariantResult =
                    await SelectVariants(item, existingSaleLines, prices, capacity, null);

                if (saleItemVariantResult == null)
                {
                    return null;
                }

                foreach (var selectedVariant in saleItemVariantResult.SaleItemVariants)
                {
                    var packageItemPrice = prices[selectedVariant.ItemVariantId].Price;
                    var existingMainSaleLine =
                        existingSaleLines.FirstOrDefault(l => l.TicketDetails.PackageDetails.PackageItemId ==
                                                              selectedVariant.ItemVariantId);

                    // Lines of one package variant share a unique id; an existing package keeps
                    // its id so updated and new component lines stay grouped.
                    var uniqueId = Guid.NewGuid();

                    if (existingMainSaleLine != null)
                    {
                        uniqueId = Guid.Parse(existingMainSaleLine.TicketDetails.PackageDetails.PackageUniqueId);
                    }

                    var packageComponents = item.ItemComponents
                        .Where(c => c.MasterItemVariantId == selectedVariant.ItemVariantId).ToList();

                    foreach (var component in packageComponents)
                    {
                        var componentItem = _itemRepository.Get(component.ComponentItemId)?.ToDomain();
                        // Components without a chosen timeslot are created with a null timeslot.
                        var selectedTimeslot = selectedTimeslots.ContainsKey(componentItem.ItemId)
                            ? selectedTimeslots[componentItem.ItemId]
                            : null;

                        // Ratio is a percentage: 40 gives 0.40, so a 30.00 package puts 12.00 on
                        // that component. If every ratio is zero the price is split evenly with
                        // the share rounded to two places: three components get 0.33 each, that is
                        // 9.90 of a 30.00 package.
                        var ratio = component.Ratio / 100;

                        if (packageComponents.All(c => c.Ratio == decimal.Zero))
                        {
                            ratio = Math.Round(1.0m / packageComponents.Count, 2, MidpointRounding.AwayFromZero);
                        }

                        var componentPrice = Math.Round(packageItemPrice * ratio, 2, MidpointRounding.AwayFromZero);

                        var componentVariant = componentItem.ItemVariants.FirstOrDefault(v =>
                            v.ItemVariantId == component.ComponentItemVariantId);

                        // The same total-quantity rule as for plain tickets applies per component
                        // line: zero unlocks and deletes, otherwise Qty is replaced.
                        var existingSaleLine =
                            existingSaleLines.FirstOrDefault(sl =>
                                sl.TicketDetails.PackageDetails.PackageItemId == selectedVariant.ItemVariantId &&
                                sl.ItemId == componentItem.ItemId);

                        if (existingSaleLine != null)
                        {
                            if (selectedVariant.Quantity == 0)
                            {
                                existingSaleLine.Locked = false;
                                DeleteSaleLineService.DeleteSaleLine(sale, existingSaleLine);
                            }
                            else
                            {
                                existingSaleLine.Qty = selectedVariant.Quantity;
                            }

                            continue;
                        }

                        if (selectedVariant.Quantity == 0)
                        {
                            continue;
                        }

                        // The component line gets the computed share as an explicit price instead
                        // of its own price lookup.
                        var createdSaleLine = SaleLineCreateService.CreateSaleLine(componentItem,
                            lineIndex++,
                            _globalState.LocationId, _globalState.FallbackPriceLine,
                            sale.PriceLineId, _globalState.SaleChannelId,
                            null, null,
                            componentVariant, new SaleItemPrice {Price = componentPrice},
                            selectedVariant.Quantity, timeslot: selectedTimeslot);

                        createdSaleLine.Locked = true;

                        // PackageId is parsed from item.Number, so the package number must be
                        // integer text; the package price, the variant id and the shared unique id
                        // let later edits find these lines again.
                        createdSaleLine.TicketDetails.PackageDetails = new PosTicketPackageDetails
                        {
                            PackageId = int.Parse(item.Number),
                            PackagePrice = packageItemPrice,
                            PackageDescription = item.Description,
                            PackageItemId = (int) selectedVariant.ItemVariantId,
                            PackagePLU = item.TicketInfo.PackagePluCode,
                            DepartingText = item.TicketInfo.PackageDepartingText,
                            Date = date,
                            PackageUniqueId = uniqueId.ToString()
                        };

                        newSaleLines.Add(createdSaleLine);
                    }
                }

                foreach (var newSaleline in newSaleLines)
                {
                    sale.SaleLines.Add(newSaleline);
                }
            }

            Refresh(sale);
            return sale.SaleLines.LastOrDefault();
        }

        /// <summary>
        /// Selects the last line right away, then queues the SaleLineAdded event and the
        /// change-location flag onto the main thread. The line is captured before queuing, so the
        /// event reports the line that was last when Refresh ran.
        /// </summary>
        protected void Refresh(Sale sale)
        {
            var lastSaleLine = sale.SaleLines.LastOrDefault();
            sale.SelectedSaleLine = lastSaleLine;

            _mainThreadService.BeginInvokeOnMainThread(() =>
            {
                if (lastSaleLine != null)
                {
                    try
                    {
                        // A failure in an event handler is logged and not rethrown, so it cannot
                        // stop the update of the change-location flag.
                        sale.RaiseSaleLineAdded(lastSaleLine);
                    }
                    catch (Exception ex)
                    {
                        _logService.Exception(this, ex, false, "Refresh", "Dispatch SaleLineAdded");
                    }
                    RefreshEnableChangeLocation(sale);
                }
            });
        }

        /// <summary>
        /// Opens the timeslot dialog at the given date or at today, passing the item number parsed
        /// as an integer. Returns null when cancelled, or when a timeslot that is not for the whole
        /// day has no capacity left, after showing the NoCapacity message.
        /// </summary>
        protected async Task<SaleTimeslot> SelectTimeslot(SaleItem item, DateTime? date,
            int? packageTimeSlotGroupId)
        {
            var backwardSelectionDate = date ?? DateTime.Today;
            var result = await _modalPageService.ShowSaleTimeslotDialogPage(backwardSelectionDate,
                int.Parse(item.Number),
                item.Name, date.HasValue, true, packageTimeSlotGroupId);

            if (!result.DialogResultSuccess)
            {
                return null;
            }

            // Whole-day timeslots skip the capacity check.
            if (!result.Result.IsForWholeDay)
            {
                if (result.Result.AvailableCapacity <= 0)
                {
                    await _dialogService.MessageTranslated("NoCapacity", "Message", "OK");
                    return null;
                }
            }

            return result.Result;
        }

        /// <summary>
        /// Asks for the answers of the item's PosTicket form schemas and returns them grouped per
        /// schema, along with the sum of the prices of the selected options. An item without fields
        /// returns an empty list and zero; a cancelled form returns a null list.
        /// </summary>
        protected async Task<Tuple<List<PosTicketFormData>, decimal>> SelectFormData(SaleItem item)
        {
            decimal priceChange = 0;

            var schemas = _itemFormSchemaRepository.GetSchemaByItem(item.ItemId)
                .Where(s => s.Type == ItemFormSchemaType.PosTicket).ToList();

            var fields = schemas.SelectMany(s => s.ItemFormFields).ToList();

            var result = new List<PosTicketFormData>();

            if (!fields.Any())
            {
                return Tuple.Create(result, priceChange);
            }

            var inputFields = await _formService.GetItemFormFields(fields, item.Name);

            if (inputFields == null)
            {
                return Tuple.Create((List<PosTicketFormData>) null, 0M);
            }

            // Fields without a selected option, or options without a price, add nothing.
            priceChange += inputFields.Sum(f => f.SelectedOption?.Price ?? 0);

            foreach (var field in inputFields)
            {
                // One PosTicketFormData is built per schema id; fields without a schema id are
                // collected under Id 0.
                var data = result.FirstOrDefault(d => d.Id == field.SchemaId);

                if (data == null)
                {
                    data = new PosTicketFormData
                    {
                        Id = field.SchemaId ?? 0,
                        Name = schemas.FirstOrDefault(s => s.Id == field.SchemaId)?.Name
                    };

                    result.Add(data);
                }

                // Answers are keyed by field title, so two fields with the same title in one
                // schema leave only the later value.
                data.Data[field.Title] = field.Value;
            }

            return Tuple.Create(result, priceChange);
        }

        /// <summary>
        /// Shows the variant quantity dialog for variants that have a price, prefilled with the
        /// quantities of saleLines, and then, for items with a PosMeals schema, one meal dialog per
        /// chosen variant. Returns null if any dialog is cancelled.
        /// </summary>
        protected async Task<SaleItemVariantResult> SelectVariants(SaleItem item,
            IEnumerable<SaleLine> saleLines, Dictionary<long, SaleItemPrice> prices, int? maxCapacity,
            SaleTimeslot timeslot)
        {
            var result = new SaleItemVariantResult();

            var saleItemVariants = item.ItemVariants
                .Where(v => prices[v.ItemVariantId] != null)
                .OrderByDescending(v => v.OrderPriority)
                .ThenBy(v => v.Description)
                .ToList();

            foreach (var variant in saleItemVariants)
            {
                // The variant objects belong to the item, so quantities from an earlier call are
                // cleared before prefilling.
                variant.Quantity = 0;
            }

            Dictionary<long, int> existingQuantities = null;

            if (item.ItemComponents.Any())
            {
                // For packages, quantities are keyed by package variant id; every component line
                // of one package variant has the same Qty, so it does not matter which line is
                // written last.
                existingQuantities = saleLines.Select(x => (long) x.TicketDetails.PackageDetails.PackageItemId).Distinct()
                    .ToDictionary(x => x, (value) => 0);

                foreach (var sl in saleLines)
                {
                    existingQuantities[sl.TicketDetails.PackageDetails.PackageItemId] = (int) sl.Qty;
                }
            }
            else
            {
                existingQuantities = saleLines.ToDictionary(sl => sl.ItemVariantId.Value, sl => (int) sl.Qty);
            }

            if (existingQuantities != null)
            {
                foreach (var variant in saleItemVariants)
                {
                    if (existingQuantities.ContainsKey(variant.ItemVariantId))
                    {
                        variant.Quantity = existingQuantities[variant.ItemVariantId];
                    }
                }
            }

            var dialogTitle = item.Name;

            if (timeslot != null)
            {
                // Example title: "Concert Today 14:30", or "Concert 05/Mar" for a whole-day slot
                // on another day.
                var date = timeslot.Start.Date == DateTime.Today ? "Today" : timeslot.Start.ToString("dd/MMM");
                var time = timeslot.IsForWholeDay ? string.Empty : timeslot.Start.ToString("HH:mm");

                dialogTitle = $"{dialogTitle} {date} {time}";
            }

            // The dialog shows each variant's price, 0 when it has none, and limits the total to
            // maxCapacity when that is set.
            var saleItemVariantResult = await _formService.ShowSaleItemVariantDialogPage(saleItemVariants, dialogTitle,
                saleItemVariant => prices[saleItemVariant.ItemVariantId]?.Price ?? 0, maxCapacity);

            if (!saleItemVariantResult.DialogResultSuccess)
            {
                return null;
            }

            var schema = _itemFormSchemaRepository.GetSchemaByItem(item.ItemId).Where(s 
                => s.Type == ItemFormSchemaType.PosMeals).FirstOrDefault();

            if (schema != null)
            {
                // numberOfUnits is the total quantity chosen in the variant dialog; with nothing
                // chosen no meal dialog is shown.
                var numberOfUnits = schema.Type == ItemFormSchemaType.PosMeals
                    ? saleItemVariantResult.TotalQuantity
                    : 1;

                if (numberOfUnits != 0)
                {
                    SelectQuantityViewModel svm = null;
                    var quantityItems = new List<QuantityItem>();

                    foreach (var variant in saleItemVariantResult.SaleItemVariants.Where(x => x.Quantity > 0))
                    {
                        var field = schema.ItemFormFields.FirstOrDefault(c => c.Type == Alvono.Base.Base.Enums.FormFieldType.Multiselect);
                        // The schema's first Multiselect field supplies the meal options; without
                        // one, no meal dialog is shown for the variant.
                        var quantities = field?.Options.Select(c => new QuantityItem
                        {
                            Name = c.Value,
                            Quantity = 0,
                            QuantityId = c.Number
                        }).ToList();

                        if (quantities != null)
                        {
                            // Counts how often each meal id already appears on this variant's
                            // lines, so the dialog opens with the earlier choices.
                            var quantitiesForEdit =
                                saleLines.Where(w => w.TicketDetails != null && w.ItemVariantId == variant.ItemVariantId)
                                    .SelectMany(m => m.TicketDetails.MealIds).GroupBy(g => g)
                                    .ToDictionary(d => d.Key, d => d.Count());

                            if (quantitiesForEdit != null)
                            {
                                foreach (var q in quantities)
                                {
                                    if (quantitiesForEdit.ContainsKey(q.QuantityId))
                                    {
                                        q.Quantity = quantitiesForEdit[q.QuantityId];
                                    }
                                }
                            }

                            // The variant's chosen quantity is passed to the meal dialog along
                            // with the prefilled options.
                            svm = await _modalPageService.ShowSelectQuantityMealsDialogPage(quantities,
                                "'" + variant.Description + "' " + _localizer.Translate("MealsSelectedQuantityText"),
                                variant.Quantity);
                            quantityItems.AddRange(svm.Items);
                        }

                        if (svm != null && !svm.DialogResultSuccess)
                        {
                            return null;
                        }

                        // Meal choices of all variants are collected into one list.
                        result.QuantityItems = quantityItems;
                    }
                }
            }

            result.SaleItemVariants = saleItemVariantResult.Result;

            return result;
        }

        /// <summary>
        /// Returns the only variant without asking, otherwise lets the operator pick from variants
        /// sorted by priority and description; returns null when the choice is cancelled.
        /// </summary>
        protected async Task<SaleItemVariant> SelectVariant(IList<SaleItemVariant> variants)
        {
            if (variants.Count == 1)
            {
                return variants.First();
            }

            var result = await _dialogService.Select(variants.OrderByDescending(v => v.OrderPriority)
                .ThenBy(v => v.Description).ToList(), v => v.Description, null, _localizer.Translate("SelectVariant"));

            if (!result.Success)
            {
                return null;
            }

            return result.Value;
        }
    }
}
