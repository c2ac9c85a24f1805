/*
 * Loyalty actions on a sale: picking a reward for the attached loyalty contact, and searching
 * contacts by e-mail to attach one. Reward selection resolves a contact Uuid by trying an e-mail
 * lookup with the card barcode, then an identifier lookup. It then lists that contact's rewards,
 * lets the user choose one and checks the live credit balance. The chosen reward is applied as a
 * discount trigger before totals are recalculated. Contact search builds the same kind of loyalty
 * card as the barcode handler, but stores the contact's e-mail as the barcode, which the reward
 * lookup's first step relies on.
 */
using Alvono.Base.Base.PosTicket;
using System.Threading.Tasks;
using System;
using Lantetec.Domain.Interfaces;
using System.Linq;
using Lantetec.Domain.Services.Piggy;
using Lantetec.Domain.Data;
using Alvono.SaleModel;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using System.Collections.Generic;
using Alvono.SaleModel.DiscountEngine;

namespace Lantetec.Domain.Services.SaleServices
{
    public class PiggyService : BaseSaleService
    {
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;
        private readonly ILogService _logService;
        private readonly IBusyService _busyService;
        private readonly PiggyApiService _piggyApiService;

        /// <summary>
        /// Shared services go to BaseSaleService; this class keeps its own references for dialogs,
        /// logging and the busy indicator.
        /// </summary>
        public PiggyService(IDialogService dialogService, IGlobalState globalState, ILocalizer localizer, ISecondDeviceService secondDeviceService, IRepository<PromotionSetting> promotionSettingsRepository, IPromotionRepository promotionRepository, ILogService logService, IRepository<CardSchema> cardSchemaRepository, IBusyService busyService, PiggyApiService piggyApiService) : base(dialogService, globalState, localizer, secondDeviceService, promotionSettingsRepository, promotionRepository, cardSchemaRepository)
        {
            _dialogService = dialogService;
            _localizer = localizer;
            _logService= logService;
            _busyService = busyService;
            _piggyApiService = piggyApiService;
        }

        /// <summary>
        /// Reward selection needs a loyalty card on the sale. Every failure ends with a message or
        /// a log entry, and a reward is applied only after all checks pass.
        /// </summary>
        public async Task SelectPiggyRewardAsync(Sale sale)
        {
            if (!sale.HasPosLoyaltyCard)
            {
                await _dialogService.MessageTranslated("ScanPiggyLoyaltyCard");
                return;
            }

            try
            {               
                // Cards attached through FindPiggyContactAsync store the e-mail as Barcode, so
                // this lookup finds them. Scanned cards fail here and fall through to the
                // identifier lookup.
                var contactResult = await _piggyApiService.GetContactByEmailAsync(sale.PosLoyaltyCard.Barcode);
                string uuid;
                if (!contactResult.IsSuccess)
                {
                   
                    _busyService.Start("");
                    var identifier = await _piggyApiService.GetContactIdentifierAsync(sale.PosLoyaltyCard.Barcode);
                    _busyService.Stop();
                    if (!identifier.IsSuccess)
                    {
                        // The API error text is shown as sent, not through GetHumanReadableError.
                        await _dialogService.Message(identifier.Error.Message, "");
                        return;
                    }
                    else
                    {
                        uuid = identifier.Result.Contact.Uuid;
                    }
                }
                else
                {
                    uuid = contactResult.Result.Data.Uuid;
                }

                // uuid comes from whichever lookup succeeded; the reward steps run only when the
                // API returned one.
                if (uuid != null)
                {

                    _busyService.Start("");
                    var response = await _piggyApiService.GetRewardsAsync(uuid);
                    _busyService.Stop();
                    if (!response.IsSuccess)
                    {
                        await _dialogService.Message(response.Error.Message, "");
                        return;
                    }


                    if (response.IsSuccess)
                    {
                        // If any offered reward's trigger is already on the sale, the method stops
                        // before the picker, so a sale holds at most one of the offered rewards.
                        if (response.Result.Data.Any())
                        {
                            foreach (var item in response.Result.Data)
                            {
                                if (sale.Triggers.Any(x => x.Barcode.Equals(item.DiscountTrigger)))
                                {
                                    await _dialogService.MessageTranslated("RewardAssigned");
                                    return;
                                }
                            }
                            // A cancelled picker leaves result.Success false, and the sale is left
                            // unchanged.
                            var result = await _dialogService.SelectByObjectType<Reward>(response.Result.Data.ToList(), null, _localizer.Translate("Rewards"));
                            if (result.Success)
                            {
                                // The contact is fetched again so the check uses the current
                                // balance, not the credits text captured on the card.
                                var credits = await _piggyApiService.GetContactAsync(uuid);
                                if (!credits.IsSuccess)
                                {
                                    await _dialogService.Message(credits.Error?.Message, "");
                                    return;
                                }

                                // For example, a balance of 40 against a reward needing 50 credits
                                // stops here.
                                if (credits.Result.Data.CreditBalance.Balance < result.Value.RequiredCredits)
                                {
                                    await _dialogService.MessageTranslated("InsufficientCredits");
                                    return;
                                }

                                // A reward without a discount trigger has nothing to add to the
                                // sale.
                                if (string.IsNullOrEmpty(result.Value.DiscountTrigger))
                                {
                                    await _dialogService.Message(_localizer.Translate("RewardNoPromotion"), "");
                                    return;
                                }

                                if (sale.Triggers.Any(x => x.Barcode.Equals(result.Value.DiscountTrigger)))
                                {
                                    await _dialogService.MessageTranslated("RewardAssigned");
                                    return;
                                }
                                // The trigger is added before UpdateTotals, so the recalculated
                                // totals include the reward's promotion.
                                sale.Triggers.Add(new SaleTrigger
                                {
                                    Barcode = result.Value.DiscountTrigger,
                                    TriggerType = Alvono.SaleModel.DiscountEngine.TriggerTypes.PackageIndicator
                                });

                                var loyaltyCard = sale.PosLoyaltyCard;
                                // Appends to the existing card text, for example "Credits: 120"
                                // becomes "Credits: 120, Reward: Coffee".
                                loyaltyCard.ReceiptText1 += ", Reward: " + result.Value.Title;
                                
                                await UpdateTotals(sale);
                                sale.RefreshHeader();
                                // The chosen reward's Uuid is kept on the sale alongside the
                                // applied trigger.
                                sale.PiggyRewardId = result.Value.Uuid;
                            }
                        }
                        else
                        {
                            await _dialogService.MessageTranslated("NoPiggyRewards");
                        }
                    }                   
                }
            }
            catch (Exception ex)
            {
                // Any exception in the flow is only logged; no dialog is shown to the user.
                _logService.Exception<PiggyService>(ex);
            }
        }
        public async Task FindPiggyContactAsync(Sale sale)
        {
            // Called by the picker for each search; an e-mail lookup yields either the single
            // matching contact or an empty list.
            async Task<IList<Contact>> SearchFunction(string searchText)
            {
                _busyService.Start("");
                var response = await _piggyApiService.GetContactByEmailAsync(searchText);
                _busyService.Stop();
                if (response.IsSuccess)
                {
                    return new List<Contact> { response.Result };
                }
                else
                {
                    return new List<Contact>();
                }               
            }
            
            // The picker starts empty and lists contacts by their current e-mail until a search
            // fills it.
            var result = await _dialogService.SelectByObjectType(new List<Contact>(), s => s.Data.CurrentValues.Email, _localizer.Translate("SearchContact"), SearchFunction, null, _localizer.Translate("Email"));
            if (result.Success)
            {
                var card = new PosTicketLoyaltyCard(string.Empty, "Piggy: " + result.Value.Data.CurrentValues.Email)
                {
                    EmailAddress = result.Value.Data.CurrentValues.Email,
                    Barcode = result.Value.Data.Email,
                    CardStatus = 1,
                    ReceiptText1 = $"Credits: {result.Value.Data.CreditBalance?.Balance ?? 0}"
                };
                sale.PosLoyaltyCard = card;                
            }
            // The header is refreshed whether or not a contact was chosen.
            sale.RefreshHeader();
        }
    }
}
