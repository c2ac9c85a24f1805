/*
 * Builds a separate, locked sale for paying an invoice. InvoicePayment reads the invoice details
 * from a form, fetches the configured invoice item, and adds one line priced at the invoice amount
 * and described by the translated InvoicePayment text and the invoice number. The caller's sale
 * supplies only its price line; the new sale gets the logged user, shift, location and device from
 * global state.
 */
using System.Threading.Tasks;
using Alvono.Forms.Localization;
using Alvono.SaleModel;
using Alvono.SaleEngine.Services;
using Serilog;
using Alvono.Base.PosTicket;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices
{
    public class InvoiceService
    {
        private readonly FormService _formService;
        private readonly ILocalizer _localizer;
        private readonly IGlobalState _globalState;
        private readonly IAddItemToSaleService _addItemToSaleService;

        public InvoiceService(FormService formService, ILocalizer localizer, IGlobalState globalState, IAddItemToSaleService addItemToSaleService)
        {
            _formService = formService;
            _localizer = localizer;
            _globalState = globalState;
            _addItemToSaleService = addItemToSaleService;
        }

        public async Task<Sale> InvoicePayment(Sale sale)
        {
            var invoice = await _formService.GetInvoicePaymentData();
            // Null from the form means the user gave no invoice data, so no sale is created.
            if (invoice == null)
            {
                return null;
            }
            // The new sale is built before the item lookup and is discarded when no invoice item
            // is found.
            Sale newSale = CreateNewSale();

            var item = await _addItemToSaleService.GetInvoiceItem();
            if (item == null)
            {
                return null;
            }
            var invoiceItem = item.ToDomain();
            // The line takes its price from the invoice amount and its price line from the
            // caller's sale, not from the new sale's default price line.
            SaleLine saleLine = SaleLineCreateService.CreateSaleLine(
                invoiceItem,
                0, 
                _globalState.LocationId,
                _globalState.FallbackPriceLine,
                sale.PriceLineId,
                _globalState.SaleChannelId,
                null,
                null,
                null,
                new SaleItemPrice { Price = invoice.Amount },
                1,
                null,
                _localizer.Translate("InvoicePayment") + " " + invoice.InvoiceNumber);
            newSale.InvoiceNumber = invoice.InvoiceNumber;
            // The new sale is locked and carries the invoice number.
            newSale.Locked = true;
            newSale.SaleLines.Add(saleLine);
            return newSale;
        }

        private Sale CreateNewSale()
        {
            // The new sale has number 0, status "New" and the default price line from global
            // state.
            var newSale = new Sale(0,
                _globalState.LoggedUser.Id,
                _globalState.LoggedUser.Name,
                _globalState.ShiftId,
                _globalState.LocationId,
                _globalState.DeviceId,
                _globalState.Location.Number,
                _globalState.LoggedUser.Number)
            {
                Status = "New",
                    PriceLineId = _globalState.DefaultPriceLineId,
                    DeviceNumber= _globalState.DeviceNumber                    
            };
            return newSale;
        }

    }
}
