/*
 * Adds items to a sale from the point of sale, looked up by item object, item id parameter, item
 * number or barcode, and reprices sale lines when the price line changes. Each add path checks
 * that the sale is unlocked and that the item exists and has a valid status. The id and number
 * paths also collect per-unit form answers on a temporary line, then copy them onto the line that
 * IAddItemToSaleService creates. Keypad text is routed to either item-number entry or a quantity
 * for the selected line, and a returned input mode tracks which one comes next. Every successful
 * add ends with UpdateTotals from BaseSaleService, which reapplies discounts.
 */
using System.Globalization;
using Alvono.Base.Common.Enums;
using Alvono.Base.Extensions;
using Alvono.Base.PosTicket;
using Alvono.Forms.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices;

public class AddItemService : BaseSaleService
{
    private readonly IDialogService _dialogService;
    private readonly ILocalizer _localizer;
    private readonly ILogService _logService;
    private readonly IAddItemToSaleService _addItemToSaleService;
    private readonly IItemRepository _itemRepository;
    private readonly IItemFormSchemaRepository _itemFormSchemaRepository;
    private readonly IGlobalState _globalState;
    /// <summary>
    /// Shows the per-unit item forms and returns the answered fields, or null, which stops the add.
    /// </summary>
    private readonly FormService _formService;

    public AddItemService(
        IDialogService dialogService,
        ILocalizer localizer,
        ILogService logService,
        IAddItemToSaleService addItemToSaleService,
        IItemRepository itemRepository,
        IItemFormSchemaRepository itemFormSchemaRepository,
        IGlobalState globalState,
        ISecondDeviceService secondDeviceService,
        IRepository<PromotionSetting> promotionSettingsRepository,
        IPromotionRepository promotionRepository,
        IRepository<CardSchema> cardSchemaRepository,
        FormService formService
    ) : base(
        dialogService,
        globalState,
        localizer,
        secondDeviceService,
        promotionSettingsRepository,
        promotionRepository,
        cardSchemaRepository
    )
    {
        _dialogService = dialogService;
        _localizer = localizer;
        _logService = logService;
        _addItemToSaleService = addItemToSaleService;
        _itemRepository = itemRepository;
        _itemFormSchemaRepository = itemFormSchemaRepository;
        _globalState = globalState;
        _formService = formService;
    }

    /// <summary>
    /// Adds an item passed as a Lantetec.Domain.Data.Partial.Item. Any other parameter type becomes
    /// null and is reported as a missing item. This path asks no per-unit form questions, and any
    /// exception is logged rather than thrown.
    /// </summary>
    public async Task AddOrderItem(Sale sale, object parameter)
    {
        try
        {
            if (!ValidateLockedSale(sale))
                return;

            var item = (parameter as Lantetec.Domain.Data.Partial.Item)?.ToDomain();
            if (!ValidateItemExists(item))
                return;
            if (!ValidateItemStatus(item))
                return;

            await _addItemToSaleService.AddItemToSale(item!, sale);
            await UpdateTotals(sale);
        }
        catch (Exception ex)
        {
            _logService.Exception<AddItemService>(ex);
        }
    }

    /// <summary>
    /// Adds the item whose id is parsed from parameter, then applies the optional qty text to the
    /// selected line. For example, qty "3" sets the selected line's quantity to 3.
    /// </summary>
    public async Task AddItem(Sale sale, string parameter, string? qty = null)
    {
        if (!ValidateLockedSale(sale))
            return;

        var itemId = ParameterHelperService.GetItemIdFromParameter(parameter);
        if (itemId is null)
        {
            _dialogService.ToastLong(_localizer.Translate("InvalidItemId"));
            return;
        }

        var item = _itemRepository.Get(itemId.Value)?.ToDomain();
        if (!ValidateItemExists(item))
            return;
        if (!ValidateItemStatus(item))
            return;

        // The temporary line has Qty 1, so the per-unit form is filled for one unit. Its
        // FormDataPerUnit and any price added by form choices are copied onto the real line below.
        var fakeLine = new SaleLine
        {
            ItemId = (long)item!.ItemId,
            ProductTitle = item.Name,
            Qty = 1
        };
        // The price is passed to the form service only. The line's own price comes from
        // AddItemToSale.
        var saleItemPrice = SaleItemPriceService.GetPrice(item.ItemPrices, _globalState.LocationId, _globalState.FallbackPriceLine, sale.PriceLineId, _globalState.SaleChannelId);
        var formPerEa = await HandleFormDataPerUnitPerLine(fakeLine, saleItemPrice);
        if (!formPerEa)
            return;

        var line = await _addItemToSaleService.AddItemToSale(item, sale);
        if (line is not null)
        {
            line.FormDataPerUnit = fakeLine.FormDataPerUnit;
            line.Price += fakeLine.Price;
            // Only this path rebuilds the line notes from the copied form data. AddItemByNumber
            // copies the data but does not call this.
            PosTicketConverter.SetSaleLineNotes(line);
        }

        HandleQtyInput(sale, qty, InputModesEnum.Number);
        await UpdateTotals(sale);
    }

    /// <summary>
    /// A leading or trailing '*' always means a quantity for the selected line, so "*3" sets it to
    /// 3 in either mode. Otherwise the current mode decides. After a Qty-mode entry succeeds, the
    /// mode returned is Number.
    /// </summary>
    public async Task<InputModesEnum> AddItemNumberKeyPad(Sale sale, string text, InputModesEnum inputMode)
    {
        if (text.StartsWith("*") || text.EndsWith("*"))
        {
            HandleQtyInput(sale, text.Trim('*'), inputMode);
        }
        else if (inputMode == InputModesEnum.Number)
        {
            await HandleNumberInput(sale, text);
        }
        else if (inputMode == InputModesEnum.Qty)
        {
            inputMode = HandleQtyInput(sale, text, inputMode);
        }

        return inputMode;
    }

    /// <summary>
    /// Accepts an item number as a string or an int. Any other type, null or an empty string is
    /// reported as an invalid id and returns false.
    /// </summary>
    public async Task<bool> AddItemNumber(Sale sale, object parameter)
    {
        try
        {
            string? itemNumber = null;

            if (parameter is string strValue)
            {
                itemNumber = strValue;
            }
            else if (parameter is int intValue)
            {
                itemNumber = intValue.ToString();
            }

            if (string.IsNullOrEmpty(itemNumber))
            {
                _dialogService.ToastLong(_localizer.Translate("InvalidItemId"));
                return false;
            }

            return await AddItemByNumber(itemNumber, sale);
        }
        catch (Exception ex)
        {
            _logService.Exception<AddItemService>(ex);
            return false;
        }
    }

    /// <summary>
    /// Leaves the mode unchanged and does nothing when no line is selected or the input is blank.
    /// Surrounding '*' is removed before parsing. decimal.TryParse uses the current culture here,
    /// so the decimal separator depends on the device settings.
    /// </summary>
    private InputModesEnum HandleQtyInput(Sale sale, string? input, InputModesEnum inputMode)
    {
        if (sale.SelectedSaleLine is null || string.IsNullOrWhiteSpace(input))
            return inputMode;

        input = input.Trim('*');

        if (!decimal.TryParse(input, out var qty))
        {
            _dialogService.ToastShort(_localizer.Translate("InvalidFormat"));
            return inputMode;
        }

        EditSaleLineService.SetSelectedSaleLineQty(sale, qty);

        if (inputMode == InputModesEnum.Qty)
        {
            inputMode = InputModesEnum.Number;
        }

        return inputMode;
    }

    /// <summary>
    /// Input is "number" or "number*qty". For "123*3", item 123 is added and the selected line's
    /// quantity rises by 3 - 1 = 2. A new line that starts at 1 therefore ends at 3. Only the part
    /// after the first '*' is read as the quantity.
    /// </summary>
    private async Task HandleNumberInput(Sale sale, string input)
    {
        var parts = input.Split('*');
        if (int.TryParse(parts[0], out int itemNumber))
        {
            decimal qty = 1;
            if (parts.Length > 1 && !decimal.TryParse(parts[1], out qty))
            {
                _dialogService.ToastShort(_localizer.Translate("InvalidFormat"));
                return;
            }
            var added = await AddItemNumber(sale, itemNumber);

            // The check compares against the current quantity, so a qty of 1, or a failed add,
            // leaves the line as it is.
            if (sale.SelectedSaleLine is null)
                return;
            var newQty = sale.SelectedSaleLine.Qty + qty - 1;

            if (added && sale.SelectedSaleLine.Qty != newQty)
            {
                EditSaleLineService.SetSelectedSaleLineQty(sale, newQty);
            }
        }
        else
        {
            await _dialogService.Message($"Invalid input: {parts[0]}", "", "");
        }
    }

    /// <summary>
    /// Works the same way as AddItem, but looks the item up by item number and returns whether a
    /// line was created. When the form step stops the add, nothing is added and totals are not
    /// refreshed.
    /// </summary>
    private async Task<bool> AddItemByNumber(string itemNumber, Sale sale)
    {
        var item = _itemRepository.GetByItemNumber(itemNumber)?.ToDomain();
        if (!ValidateItemExists(item))
            return false;
        if (!ValidateItemStatus(item))
            return false;
        var fakeLine = new SaleLine
        {
            ItemId = (long)item!.ItemId,
            ProductTitle = item.Name,
            Qty = 1
        };
        var saleItemPrice = SaleItemPriceService.GetPrice(item.ItemPrices, _globalState.LocationId, _globalState.FallbackPriceLine, sale.PriceLineId, _globalState.SaleChannelId);
        var formPerEa = await HandleFormDataPerUnitPerLine(fakeLine, saleItemPrice);
        if (!formPerEa)
            return false;

        var line = await _addItemToSaleService.AddItemToSale(item, sale);
        if (line is not null)
        {
            line.FormDataPerUnit = fakeLine.FormDataPerUnit;
            line.Price += fakeLine.Price;
        }
        await UpdateTotals(sale);
        return line is not null;
    }

    /// <summary>
    /// Returns false only when neither the barcode nor a numeric item-number fallback finds an
    /// item. An item with an invalid status still returns true after its dialog is shown, so the
    /// barcode counts as handled.
    /// </summary>
    public async Task<bool> ProcessItemBarcode(string barcode, Sale sale)
    {
        var (item, itemPrice) = _itemRepository.GetItemByBarcode(barcode, _globalState.LocationId, sale.PriceLineId, _globalState.FallbackPriceLine);

        if (item == null)
        {
            if (long.TryParse(barcode, out var itemNumber))
            {
                item = _itemRepository.GetByItemNumber(itemNumber.ToString());
                // The fallback match came from an item number, not a barcode, so no barcode is
                // recorded on the new line.
                barcode = null;
            }
        }

        if (item is null)
            return false;

        var saleItem = item.ToDomain();
        if (!ValidateItemStatus(saleItem))
            return true;
        await _addItemToSaleService.AddItemToSale(saleItem!, sale, barcode, price: itemPrice?.ToDomain());

        var previousQty = sale.SelectedSaleLine.Qty++;
        HandleQtyInput(sale, previousQty.ToString(CultureInfo.InvariantCulture), InputModesEnum.Number);
        await UpdateTotals(sale);
        return true;
    }

    /// <summary>
    /// Reprices every line for newPriceLineId according to how its price was first set. It stops
    /// and returns false at the first line it cannot reprice. Lines already repriced before that
    /// point keep their new prices.
    /// </summary>
    public bool UpdatePriceLine(Sale sale, int? newPriceLineId)
    {
        foreach (var line in sale.SaleLines)
        {
            switch (line.PriceSource)
            {
                case SaleLinePriceSource.Unknown:
                    {
                        var item = _itemRepository.Get(line.ItemId)?.ToDomain();
                        if (item is null)
                        {
                            _logService.Warning<AddItemService>(this, $"Item {line.ItemId} not found", context: sale.LogContext);
                            return false;
                        }
                        // The lookup includes the line's variant, so variant lines get their
                        // variant price.
                        var price = SaleItemPriceService.GetPrice(item.ItemPrices, _globalState.LocationId, _globalState.FallbackPriceLine, newPriceLineId, _globalState.SaleChannelId, variantId: line.ItemVariantId);
                        if (price is null)
                        {
                            _logService.Warning<AddItemService>(this, $"Price for item {line.ItemId} in priceline {newPriceLineId} not found", context: sale.LogContext);
                            return false;
                        }
                        line.Price = price.Price; break;
                    }
                case SaleLinePriceSource.Barcode:
                    {
                        var (item, itemPrice) = _itemRepository.GetItemByBarcode(line.Barcode!, _globalState.LocationId, newPriceLineId, _globalState.FallbackPriceLine);
                        if (itemPrice is null || item is null)
                        {
                            _logService.Warning<AddItemService>(this, $"Price for barcode {line.Barcode} in priceline {newPriceLineId} not found", context: sale.LogContext);
                            return false;
                        }
                        // The barcode must still resolve to the same item under the new price
                        // line. Otherwise the line is rejected rather than switched to another
                        // item.
                        if (item.ItemId != line.ItemId)
                        {
                            _logService.Warning<AddItemService>(this, $"Barcode {line.Barcode} in priceline {newPriceLineId} matched to item {item.ItemId} instead of {line.ItemId}", context: sale.LogContext);
                            return false;
                        }
                        line.Price = itemPrice.Price; break;
                    }
                // A price picked by hand can't be recalculated, so a sale that holds any such line
                // always fails here.
                case SaleLinePriceSource.Selected:
                    {
                        _logService.Warning<AddItemService>(this, $"Cannot recalculate price for {line.ItemId} in priceline {newPriceLineId} because it was selected", context: sale.LogContext);
                        return false;
                    }
            }
        }
        return true;
    }

    private bool ValidateItemExists(SaleItem? item)
    {
        if (item is null)
        {
            _dialogService.ToastLong(_localizer.Translate("ItemDoesNotExist"));
            return false;
        }
        return true;
    }

    private bool ValidateItemStatus(SaleItem item)
    {
        // Depends on the declared order of SaleItemStatus. Any status ordered below Normal blocks
        // the sale.
        if (item.SaleItemStatus < SaleItemStatus.Normal)
        {
            _dialogService.MessageTranslated("InvalidItemStatus");
            return false;
        }
        return true;
    }

    /// <summary>
    /// On a ticketing solution, and for items with no PerEa form fields, this returns true with the
    /// line unchanged. Otherwise the PerEa schemas are sorted by name and their fields are asked
    /// once per unit. The sum of the selected prices is added to the line, and the answers are
    /// stored per unit and grouped by schema.
    /// </summary>
    private async Task<bool> HandleFormDataPerUnitPerLine(SaleLine saleLine, SaleItemPrice? saleItemPrice)
    {
        if(_globalState.SolutionConfig.IsTicketingPOS)
        {
            return true;
        }
        var formSchemas = _itemFormSchemaRepository.GetSchemaByItem(saleLine.ItemId)
            .Where(s => s.Type == ItemFormSchemaType.PerEa).OrderBy(x => x.Name).ToList();
        var fields = formSchemas.SelectMany(s => s.ItemFormFields).ToList();
        if (!fields.Any())
            return true;
        // The quantity is cast to int, so a fractional quantity is cut down, for example 2.5
        // becomes 2 units of forms.
        var qty = (int)saleLine.Qty;
        var groupedFields = fields.Repeat(qty).ToList();
        var formData = await _formService.GetItemFormFields(groupedFields, saleLine.ProductTitle, saleItemPrice);

        if (formData == null)
            return false;
        var totalPrice = formData.Sum(f => f.SelectedPrice);
        saleLine.Price += totalPrice;

        var posTicketFormDataList = new List<List<PosTicketFormData>>();
        for (var i = 0; i < qty; i++)
        {
            var posTicketFormData = new Dictionary<long, PosTicketFormData>();
            for (var j = 0; j < fields.Count; j++)
            {
                // The index assumes formData holds qty consecutive copies of the field list, in
                // the same order. With 3 fields, unit 1's fields are at indexes 3 to 5.
                var formField = formData[i * fields.Count + j];
                // Fields without a schema id are grouped under id 0, which gives them a null name
                // unless a schema has that id.
                var id = formField.SchemaId ?? 0;

                if (!posTicketFormData.ContainsKey(id))
                {
                    posTicketFormData.Add(id, new PosTicketFormData
                    {
                        Id = id,
                        Name = formSchemas.FirstOrDefault(s => s.Id == id)?.Name
                    });
                }
                var value = formField.IsMultiSelect ? formField.MultiSelectValue : formField.Value;
                // A repeated title within one schema overwrites the earlier value.
                posTicketFormData[id].Data[formField.Title] = value;
            }

            posTicketFormDataList.Add(posTicketFormData.Values.ToList());
        }

        saleLine.FormDataPerUnit = posTicketFormDataList;
        return true;
    }
}
