/*
 * Builds the list of payment types offered for a sale, letting registered action handlers act
 * before and after. It starts from the active back-office types, leaving out Id 2, and narrows
 * them for refunds or customer sales. It then adds one copy of the cash type (Id 1) for each
 * active non-default currency and removes the type named by the first before-handler result. The
 * after handlers receive the final list and may return a replacement.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms.ActionHandlers;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Alvono.Base.Extensions;
using BGE= Alvono.Base.Extensions.GenericExtensions;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices
{
    public class PaymentTypesService
    {
        private readonly IGlobalState _globalState;
        private readonly ILocalizer _localizer;
        private readonly IRepository<Currency> _currencyRepository;
        private readonly IActionHandlerManager _actionHandlerManager;

        public PaymentTypesService(
        IGlobalState globalState,
        ILocalizer localizer,
        IRepository<Currency> currencyRepository,
        IActionHandlerManager actionHandlerManager)
        {
            _globalState = globalState;
            _localizer = localizer;
            _currencyRepository = currencyRepository;
            _actionHandlerManager = actionHandlerManager;
        }

        public async Task<IList<PaymentType>> GetPaymentTypes(Sale sale, decimal open)
        {
            // The before handlers see the sale and the open amount; only their first result is
            // used, as the type to remove.
            var beforeResult = await _actionHandlerManager.ExecuteBeforeActionAsync(new ActionContext
            {
                Action = Panel.PaymentTypes,
                Parameters = new
                {
                    Sale = sale,
                    Open = open
                }
            });

            var paymentTypes = _globalState.Backoffice.PaymentTypes.Where(pt =>
                    pt.IsActive
                    && !(pt.Id == 2))
                .ToList();

            if (sale.IsRefund)
            {
                // Refunds keep only the types marked CanRefund.
                var refundTypes = paymentTypes.Where(pt => pt.CanRefund);
                paymentTypes = refundTypes.ToList();
            }
            else if (sale.IsCustomerSile(_globalState))
            {
                // Customer-only types stay only when the sale has no customer or the customer
                // allows payment on account. Example: a customer with AllowPaymentOnAccount false
                // loses every IsForCustomer type.
                paymentTypes = paymentTypes.Where(pt => !pt.IsForCustomer || sale.Customer == null || sale.Customer.AllowPaymentOnAccount).ToList();
            }

            var currencies = _currencyRepository.GetAll(c => c.IsActive).Where(c => !c.IsDefault).ToList();

            if (currencies != null && currencies.Any())
            {
                // If the cash type with Id 1 was filtered out above, no currency entries are
                // added.
                var defaultCash = paymentTypes.FirstOrDefault(pt => pt.Id == 1);

                if (defaultCash != null && currencies != null)
                {
                    currencies.ForEach(c =>
                    {
                        // Each added entry starts from Copy of the cash type and takes the
                        // currency's description, symbol, id and ISO code. Example: two foreign
                        // currencies add two entries after the original cash entry.
                        paymentTypes.Add(BGE.Copy(defaultCash)
                            .With(pt =>
                            {
                                pt.DisplayName = c.Description;
                                pt.Symbol = c.Symbol;
                                pt.CurrencyId = c.CurrencyId;
                                pt.CurrencyISO = c.IsoCode;
                            }));
                    });
                }
            }

            var result = Option<PaymentType>.None();
            if (beforeResult.FirstResult != null)
            {
                result = Option<PaymentType>.Some(beforeResult.FirstResult.GetParameterValue<PaymentType>(Defaults.ParameterKeys.Result));
            }

            if (result.HasValue)
            {
                // Removal matches by Id, so an Id of 1 removes the original cash entry, because it
                // comes before the currency copies in the list.
                RemovePaymentType(paymentTypes, result.Value.Id);
            }

            var afterResult = await _actionHandlerManager.ExecuteAfterActionAsync(new ActionContext
            {
                Action = Panel.PaymentTypes,
                Parameters = new
                {
                    Sale = sale,
                    Open = open,
                    PaymentTypes = paymentTypes
                }
            });

            // The after handlers' first result replaces the list; without one, the filtered list
            // is returned.
            return afterResult.GetFirstResult<IList<PaymentType>>(paymentTypes);
        }
		
        /// <summary>
        /// Removes only the first entry with the given Id; an absent Id leaves the list unchanged.
        /// </summary>
        private void RemovePaymentType(IList<PaymentType> paymentTypes, int id)
        {
            var paymentTypeToRemove = paymentTypes.FirstOrDefault(t => t.Id == id);
            if (paymentTypeToRemove != null)
            {
                paymentTypes.Remove(paymentTypeToRemove);
            }
        }
    }
}
