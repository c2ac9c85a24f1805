/*
 * Prepares an info dialog for one item. The price is worked out once in the constructor from the
 * item's prices for the location, price line, sale channel and variant. The stock per location is
 * loaded from the back-office API when the dialog initializes. A failed stock request is logged
 * and leaves the stock list as it was, empty unless it was set before.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Lantetec.Domain.Services;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>Information on the item of a sale line: its price at this location and price line, and its stock per location from the back office.</summary>
    public class SaleLineInfoViewModel : InputDialogViewModel<object>
    {
        private readonly BosApiService _bosApiService;
        private readonly ILogService _logService;
        private List<ItemLocationStockDto> _stock = new List<ItemLocationStockDto>();

        public SaleLineInfoViewModel(SaleItem item, BosApiService bosApiService, int locationId, bool fallbackPriceLine, int? priceLineId, long? itemVariantId,
            int? saleChannelId, string barcode, ILocalizer localizer, ILogService logService, CommandFactory commandFactory) : base(localizer)
        {
            _bosApiService = bosApiService;
            _logService = logService;
            Item = item;
            Barcode = barcode;
            // Null when no price entry fits the given location, price line, channel and variant.
            Price = SaleItemPriceService.GetPrice(item.ItemPrices, locationId, fallbackPriceLine, priceLineId, saleChannelId, variantId: itemVariantId)?.Price;
            DialogTitle = item.Name;
        }

        public SaleItem Item { get; }
        public string Barcode { get; }
        public decimal? Price { get; }
        public List<ItemLocationStockDto> Stock { get => _stock; private set => SetProperty(ref _stock, value); }

        public override async Task InitializeAsync()
        {
            try
            {
                // A null answer is replaced by an empty list, so Stock is never null.
                Stock = await _bosApiService.GetItemStockLocationInfoAsync(Item.ItemId) ?? new List<ItemLocationStockDto>();
            }
            catch (Exception e)
            {
                _logService.Exception<SaleLineInfoViewModel>(e, false, nameof(InitializeAsync));
            }
        }
    }
}
