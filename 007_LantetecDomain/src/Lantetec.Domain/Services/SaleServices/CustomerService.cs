/*
 * Lets the user pick or create a customer through modal pages and attaches the chosen customer to
 * a sale. SearchCustomer shows the search page and falls back to NewCustomer when the user asks
 * for a new customer. UpdatePricelineAndValidatePaymentOnAccount then reprices the existing lines
 * for the customer's price line, optionally checks payment on account, and only when every check
 * passes sets the sale's customer and price line. Results flagged as refund or unpark go through
 * the same flow but never change the sale.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Lantetec.Domain.Data;
using Lantetec.Domain.Models;
using Lantetec.Domain.ViewModels;
using Alvono.Forms;

namespace Lantetec.Domain.Services.SaleServices
{
    public class CustomerService
    {
        private readonly IDialogService _dialogService;
        private readonly INavigationService _navigationService;
        private readonly ILocalizer _localizer;
        private readonly IRepository<CardSchema> _cardSchemaRepository;
        private readonly ILogService _logService;
        private readonly BosApiService _bosApiService;
        private readonly ParkingService _parkingService;
        private readonly RefundService _refundService;
        private readonly CommandFactory _commandFactory;
        private readonly AddItemService _addItemService;
        public CustomerService(
            IDialogService dialogService,
            INavigationService navigationService,
            ILocalizer localizer,
            ILogService logService,
            IRepository<CardSchema> cardSchemaRepository,
            BosApiService bosApiService,
            ParkingService parkingService,
            RefundService refundService,
            CommandFactory commandFactory,
            AddItemService addItemService)
        {
            _dialogService = dialogService;
            _navigationService = navigationService;
            _localizer = localizer;
            _logService = logService;
            _cardSchemaRepository = cardSchemaRepository;
            _bosApiService = bosApiService;
            _parkingService = parkingService;
            _refundService = refundService;
            _commandFactory = commandFactory;
            _addItemService = addItemService;
        }

        public async Task<CustomerResult> SearchCustomer(Sale sale, bool validateOnAccountPayment)
        {
            // The search page is told a customer is already attached when the sale has a customer
            // or a refund.
            var result = await SearchCustomer(sale.Customer != null || sale.Refund != null);
            // Null means the user cancelled both the search and the new-customer page, so nothing
            // is validated.
            if (result == null)
            {
                return result;
            }
            await UpdatePricelineAndValidatePaymentOnAccount(sale, result, validateOnAccountPayment);
            return result;
        }
        public async Task UpdatePricelineAndValidatePaymentOnAccount(Sale sale, CustomerResult result, bool validateOnAccountPayment)
        {
            if (!result.IsRefundOrUnpark && result.Customer.PriceLineId == 0)
            {
                result.Customer.PriceLineId = null;
            }

            // Repricing is tried only when the price lines differ and the sale already has lines;
            // with an empty cart the customer is attached without repricing.
            if (!result.IsRefundOrUnpark &&
                sale.PriceLineId != result.Customer.PriceLineId &&
                sale.SaleLines.Any() &&
                !_addItemService.UpdatePriceLine(sale, result.Customer.PriceLineId)
                )
            {
                _logService.Warning<CustomerService>(this, $"Unable to switch customer {result.Customer.Id} in priceLine {result.Customer.PriceLineId}", "UpdatePricelineAndValidatePaymentOnAccount", sale.LogContext);
                await _dialogService.MessageTranslated("CustomerInvalidPriceline");
                // On failure the customer is not attached and the sale keeps its current price
                // line, even though UpdatePriceLine may have been called.
                return;
            }
            // The payment-on-account check runs only when the caller asks for it and happens after
            // repricing, so a rejected customer can leave lines repriced without being attached.
            if (!result.IsRefundOrUnpark && validateOnAccountPayment && !result.Customer.AllowPaymentOnAccount)
            {
                await _dialogService.MessageTranslated("CustomerPaymentNotAllowed");
                return;
            }
            // Reached only when no check above returned early; the header is refreshed after the
            // customer and price line are set.
            if (!result.IsRefundOrUnpark)
            {
                sale.Customer = result.Customer;
                sale.PriceLineId = result.Customer.PriceLineId;
                sale.RefreshHeader();
            }
        }

        public async Task<CustomerResult> SearchCustomer(bool isCustomerAlreadyAttached = false)
        {
            var vm = await _navigationService.ShowModalPage<SearchCustomerViewModel>(x =>
            {
                x.IsAlreadyCustomerAttached = isCustomerAlreadyAttached;
            });
            if (vm.DialogResultSuccess)
            {
                // The cast uses as, so a result of any other type comes back as null, the same as
                // a cancel.
                return vm.Result as CustomerResult;
            }
            if (vm.CreateNewCustomer)
            {
                // The search page can end without success but with a request to create a customer,
                // which opens the creation page instead.
                return await NewCustomer();
            }

            return null;
        }

        public async Task<CustomerResult> NewCustomer()
        {
            // The view model is given a blank Customer and the flag true, together with every
            // service it needs to build its own commands.
            var customerSearch = new CustomerViewModel(new Customer(), true, _logService, _localizer, _dialogService, _navigationService, _cardSchemaRepository, _bosApiService, _parkingService, _refundService, _commandFactory);

            var response = await _navigationService.ShowModalPage(customerSearch);

            if (!response.DialogResultSuccess)
            {
                return null;
            }

            // A successful page must return a CustomerResult; any other type throws
            // InvalidCastException.
            return (CustomerResult)response.Result;
        }
    }
}
