using Alvono.Base.Utils;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices;

/// <summary>
/// Holds the sale checks shared by the sale services, each of which shows its own message and
/// returns false on failure. It also holds UpdateTotals, which reapplies promotions and loyalty
/// points, refreshes totals and pushes the sale to the second device.
/// </summary>
public abstract class BaseSaleService
{
    private readonly IDialogService _dialogService;
    private readonly IGlobalState _globalState;
    private readonly ILocalizer _localizer;
    private readonly ISecondDeviceService _secondDeviceService;
    private readonly IRepository<PromotionSetting> _promotionSettingsRepository;
    private readonly IPromotionRepository _promotionRepository;
    private readonly IRepository<CardSchema> _cardSchemaRepository;

    protected BaseSaleService(
        IDialogService dialogService,
        IGlobalState globalState,
        ILocalizer localizer,
        ISecondDeviceService secondDeviceService,
        IRepository<PromotionSetting> promotionSettingsRepository,
        IPromotionRepository promotionRepository,
        IRepository<CardSchema> cardSchemaRepository)
    {
        _dialogService = dialogService;
        _globalState = globalState;
        _localizer = localizer;
        _secondDeviceService = secondDeviceService;
        _promotionSettingsRepository = promotionSettingsRepository;
        _promotionRepository = promotionRepository;
        _cardSchemaRepository = cardSchemaRepository;
    }

    protected bool ValidateSale(Sale? sale)
    {
        if (sale is null)
        {
            _dialogService.MessageTranslated("NoSale");
        }

        return sale is not null;
    }

    /// <summary>
    /// In airport mode a sale with no unfinished work passes. In any other mode it shows
    /// CartIsEmpty and fails.
    /// </summary>
    protected async Task<bool> ValidateEmptySale(Sale sale)
    {
        if (_globalState.IsAirportMode && !sale.HasUnfinishedWork)
            return true;

        if (!sale.HasUnfinishedWork)
        {
            await _dialogService.Message(_localizer.Translate("CartIsEmpty"));
            return false;
        }

        return true;
    }

    /// <summary>
    /// A null sale or a sale with no lines passes. Any line at all counts as in progress.
    /// </summary>
    protected async Task<bool> ValidateSaleNotInProgress(Sale? sale)
    {
        if (sale != null && sale.SaleLines.Any())
        {
            await _dialogService.MessageTranslated("SaleInProgress");
            return false;
        }

        return true;
    }

    public bool ValidateLockedSale(Sale sale)
    {
        if (sale.Locked)
        {
            _dialogService.MessageTranslated("Locked");
            return false;
        }

        return true;
    }

    public bool ValidateSelectedSaleLine(Sale sale)
    {
        if (sale.SelectedSaleLine is null)
        {
            _dialogService.ToastShort(_localizer.Translate("NoLineSelected"));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs synchronously inside a timing wrapper and returns a completed task. Discounts use every
    /// stored promotion and only the first promotion setting. Loyalty points are recalculated
    /// before RefreshTotals, so the totals include them. The sale is sent to the second device even
    /// when it is null.
    /// </summary>
    public Task UpdateTotals(Sale viewModel)
    {
        StopWatchHelper.LogElapsedMilliseconds("UpdateTotals", () =>
        {
            if (viewModel != null)
            {
                var promotions = GetSalePromotions();
                var promoSetting = _promotionSettingsRepository.GetAll().FirstOrDefault()?.ToDomain();
                DiscountEngineService.ApplyDiscounts(viewModel, promotions, promoSetting);

                if (viewModel.HasLoyaltyCard)
                {
                    // The earn ratio comes from the schema of the card attached to the sale.
                    var cardSchema = _cardSchemaRepository.Find(viewModel.Card!.SchemaId);
                    viewModel.CalculateEarnedLoyaltyPoints(cardSchema.EarnRatio);
                }
                viewModel.RefreshTotals();
            }

            _secondDeviceService.SendSaleAsync(viewModel, _localizer);
        });
        return Task.CompletedTask;
    }

    protected IList<SalePromotion> GetSalePromotions()
    {
        return _promotionRepository.GetAll().Select(p => p.ToDomain()).ToList();
    }

    /// <summary>
    /// Changing location is allowed only while the sale has no lines.
    /// </summary>
    protected void RefreshEnableChangeLocation(Sale sale)
    {
        var enableChangeLocation = sale.SaleLines.Count == 0;
        if (_globalState != null)
        {
            _globalState.IsEnabledChangeLocation = enableChangeLocation;
        }
    }
}
