/*
 * Wraps BosApiService loyalty calls so that card lookup, point redemption and card activation do
 * not throw to the caller. Each method calls the API inside a try block, logs any exception
 * through the log service, and reports failure as a null result or false. The two write operations
 * stamp their request with the logged-in user's id from the global state, while the remaining
 * constructor dependencies go to BaseSaleService.
 */
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using QuabeZo.Shared.Models;
using QuabeZo.Shared.Models.Loyalty;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices;

public class LoyaltyService :BaseSaleService
{
    private readonly ILogService _logService;
    private readonly BosApiService _bosApiService;
    private readonly IGlobalState _globalState;

    public LoyaltyService(
        ILogService logService,
        BosApiService bosApiService,
        IDialogService dialogService,
        IGlobalState globalState,
        ILocalizer localizer,
        ISecondDeviceService secondDeviceService,
        IRepository<PromotionSetting> promotionSettingsRepository,
        IPromotionRepository promotionRepository,
        IRepository<CardSchema> cardSchemaRepository) : base(dialogService, globalState, localizer, secondDeviceService, promotionSettingsRepository, promotionRepository, cardSchemaRepository)
    {
        _logService = logService;
        _bosApiService = bosApiService;
        _globalState = globalState;
    }
        
    /// <summary>
    /// Returns null both when the API call throws and when the API itself yields null, so callers
    /// cannot tell a missing card from a failed request.
    /// </summary>
    public async Task<PosLoyaltyCardInfoDto> GetPosLoyaltyCardInfoDtoAsync(string barcode)
    {
        PosLoyaltyCardInfoDto result = null;

        try
        {
            result = await _bosApiService.GetLoyaltyCardInfo(barcode);
        }
        catch (System.Exception ex)
        {
            _logService.Exception<LoyaltyService>(ex);
        }
            
        return result;
    }
        
    /// <summary>
    /// Returns true only when the API call completes without an exception; the barcode is passed
    /// both as a separate argument and inside the DTO. A null LoggedUser throws inside the try, so
    /// it is logged and yields false.
    /// </summary>
    public async Task<bool> RedeemPointsAsync(string barcode, decimal pointsToBurn)
    {
        var result = false;

        try
        {
            var burn = new LoyaltyRedeemPointsDto()
            {
                Barcode = barcode,
                Points = pointsToBurn,
                UserId = _globalState.LoggedUser.Id 
            };

            await _bosApiService.RedeemPointsAsync(barcode, burn);
                
            result = true;
        }
        catch (System.Exception ex)
        {
            _logService.Exception<LoyaltyService>(ex);
        }
            
        return result;
    }
        
    /// <summary>
    /// Customer fields are mapped one-to-one into CustomerDto, with a null Id sent as 0; a null
    /// customer or LoggedUser throws inside the try and ends as a logged false.
    /// </summary>
    public async Task<bool> ActivateCardAsync(string barcode, Customer customer)
    {
        var result = false;

        try
        {
            var dto = new ActivateCardDto
            {
                Barcode = barcode,
                UserId = _globalState.LoggedUser.Id,
                Customer = new CustomerDto
                {
                    Id = customer.Id ?? 0,
                    BusinessId = customer.BusinessId,
                    City = customer.City,
                    ContactPerson = customer.ContactPerson,
                    Country = customer.Country,
                    Email = customer.Email,
                    HouseNumber = customer.HouseNumber,
                    Name = customer.Name,
                    Number = customer.Number,
                    Phone = customer.Phone,
                    PriceLineId = customer.PriceLineId,
                    Remark = customer.Remark,
                    Streetname = customer.Streetname,
                    TaxId = customer.TaxId,
                    VatRegistrationNumber = customer.VatRegistrationNumber,
                    Website = customer.Website,
                    ZipCode = customer.ZipCode
                }
            };

            // Reaching the next line means the API accepted the activation, which is the only path
            // that returns true.
            await _bosApiService.ActivateLoyaltyCard(barcode, dto);
                
            result = true;
        }
        catch (System.Exception ex)
        {
            _logService.Exception<LoyaltyService>(ex);
        }
            
        return result;
    }        
}
