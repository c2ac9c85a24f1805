/*
 * Resolves a scanned barcode as a loyalty card through the loyalty service and, when the card
 * exists, settles its effect on the sale. It refuses a second card or a card when a customer is
 * already attached, reports deactivated cards, and offers activation for cards not yet activated.
 * For active cards it attaches the card's customer, the card itself and a loyalty trigger to the
 * sale. Any found card ends the chain whatever the outcome; only an unknown barcode is passed on.
 * Afterwards the header is refreshed and totals recalculated.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Alvono.SaleModel.DiscountEngine;
using Lantetec.Domain.Data;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.Services.SaleServices.BarcodeProcessor
{
    public class LoyaltyCardBarcodeHandler : BarcodeProcessorHandler
    {
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;
        private readonly IRepository<CardSchema> _cardSchemaRepository;
        private readonly CustomerService _customerService;
        private readonly LoyaltyService _loyaltyService;
        /// <summary>
        /// When false, a card that is not activated only produces a message instead of the
        /// activation dialog; the constructor default is true.
        /// </summary>
        private readonly bool _allowActivateCard;

        public LoyaltyCardBarcodeHandler(ILogService logService, IDialogService dialogService, ILocalizer localizer, IRepository<CardSchema> cardSchemaRepository,
            CustomerService customerService, LoyaltyService loyaltyService, bool allowActivateCard = true) : base(logService)
        {
            _dialogService = dialogService;
            _localizer = localizer;
            _cardSchemaRepository = cardSchemaRepository;
            _customerService = customerService;
            _loyaltyService = loyaltyService;
            _allowActivateCard = allowActivateCard;
        }

        public override async Task<bool> Handle(string barcode, Sale sale)
        {
            var processed = await LogAsync(async () =>
            {
                // A null result means the barcode is not a loyalty card; that is the only path
                // that returns false.
                var cardInfo = await _loyaltyService.GetPosLoyaltyCardInfoDtoAsync(barcode);
                
                if (cardInfo != null)
                {
                    // These two checks return true early and skip the header refresh and totals
                    // update below, so the sale is left untouched.
                    if (sale.Card != null)
                    {
                        await _dialogService.MessageTranslated("LoyaltyCardAlreadySelected");
                        return true;
                    }

                    if (sale.Customer != null)
                    {
                        await _dialogService.MessageTranslated("LoyaltyCardCustomerAttached");
                        return true;
                    }

                    // Deactivation is checked before activation, so a card with both dates set is
                    // treated as deactivated.
                    if (cardInfo.Deactivated != null)
                    {
                        await _dialogService.MessageTranslated("LoyaltyCardDeactivated");
                    }
                    else if (cardInfo.Activated == null)
                    {
                        if (_allowActivateCard)
                        {
                            var activationConfirmed = await _dialogService.Confirm(_localizer.Translate("LoyaltyNotActivated"));

                            if (activationConfirmed)
                            {
                                // Activation needs a customer picked in the search; if none is
                                // chosen nothing is activated and no message appears. Even on
                                // success this branch does not attach the card to the sale.
                                var customerResult = await _customerService.SearchCustomer(false);

                                if (customerResult.Customer != null)
                                {
                                    if (await _loyaltyService.ActivateCardAsync(barcode, customerResult.Customer))
                                    {
                                        await _dialogService.MessageTranslated("LoyaltyActivated");
                                    }
                                    else
                                    {
                                        await _dialogService.MessageTranslated("LoyaltyActivationFailed");
                                    }
                                }
                            }
                        }
                        else
                        {
                            await _dialogService.MessageTranslated("LoyaltyNotActivatedActivationNotAllowed");
                        }
                    }
                    else
                    {
                        // Copies the card's customer record field by field; AllowPaymentOnAccount
                        // takes the DTO's AllowedPayByInvoice value.
                        var customer = new Customer()
                        {
                            Id = cardInfo.CustomerDto.Id,
                            BusinessId = cardInfo.CustomerDto.BusinessId,
                            City = cardInfo.CustomerDto.City,
                            ContactPerson = cardInfo.CustomerDto.ContactPerson,
                            Country = cardInfo.CustomerDto.Country,
                            Email = cardInfo.CustomerDto.Email,
                            HouseNumber = cardInfo.CustomerDto.HouseNumber,
                            Name = cardInfo.CustomerDto.Name,
                            Number = cardInfo.CustomerDto.Number,
                            Phone = cardInfo.CustomerDto.Phone,
                            PriceLineId = cardInfo.CustomerDto.PriceLineId,
                            Remark = cardInfo.CustomerDto.Remark,
                            Streetname = cardInfo.CustomerDto.Streetname,
                            TaxId = cardInfo.CustomerDto.TaxId,
                            ZipCode = cardInfo.CustomerDto.ZipCode,
                            VatRegistrationNumber = cardInfo.CustomerDto.VatRegistrationNumber,
                            Website = cardInfo.CustomerDto.Website,
                            AllowPaymentOnAccount = cardInfo.CustomerDto.AllowedPayByInvoice
                        };

                        // Runs before sale.Card is set, so the customer-related update has been
                        // applied to the sale before totals are recalculated at the end.
                        await _customerService.UpdatePricelineAndValidatePaymentOnAccount(sale, new CustomerResult() { Customer = customer }, false);

                        // The schema may not be found; CreateCardInfo then leaves SchemaName and
                        // PointsName null instead of failing.
                        var cardSchema = _cardSchemaRepository.Find(cardInfo.SchemaId);
                        sale.Card = CreateCardInfo(cardInfo, cardSchema);

                        AddLoyaltyCardTrigger(sale);
                    }

                    // Reached for every found card except the two early returns, including
                    // deactivated cards and declined activation, so totals are recalculated even
                    // when the sale did not change.
                    sale.RefreshHeader();
                    await _loyaltyService.UpdateTotals(sale);
                    return true;
                }

                LogService.Information<LoyaltyCardBarcodeHandler>($"Loyalty card with barcode: {barcode} not found.");
                return false;
            });
            
            if (!processed)
            {
                processed = await base.Handle(barcode, sale);
            }

            return processed;
        }

        /// <summary>
        /// The first existing LoyaltyCard trigger is removed before the new one is added, so a
        /// stale trigger with an older barcode does not remain beside the current one. With no card
        /// on the sale nothing changes.
        /// </summary>
        private void AddLoyaltyCardTrigger(Sale sale)
        {
            if (sale.Card == null)
                return;

            var existingTrigger = sale.Triggers.FirstOrDefault(s => s.TriggerType == TriggerTypes.LoyaltyCard);

            if (existingTrigger != null)
                sale.Triggers.Remove(existingTrigger);

            sale.Triggers.Add(new SaleTrigger { Barcode = sale.Card.Barcode, TriggerType = TriggerTypes.LoyaltyCard });
        }

        /// <summary>
        /// Maps the card DTO into the sale's discount-engine card; the schema only supplies display
        /// names and may be null.
        /// </summary>
        private SaleDiscountEngineCard CreateCardInfo(
            QuabeZo.Shared.Models.Loyalty.PosLoyaltyCardInfoDto info,
            CardSchema schema
        )
        {
            return new SaleDiscountEngineCard
            {
                Activated = info.Activated,
                Barcode = info.Barcode,
                CardId = info.CardId,
                Deactivated = info.Deactivated,
                Points = info.Points,
                SchemaId = info.SchemaId,
                SchemaName = schema?.Name,
                PointsName = schema?.PointsName
            };
        }
    }
}
