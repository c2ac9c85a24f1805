/*
 * Prepares a sale for payment, then stores it and optionally prints its invoice. BeforePay locks
 * the sale, rejects an empty cart, recalculates totals, collects the form data that applies to the
 * sale and, on a ticketing POS, reserves capacity, fills ticket validity windows, assigns barcodes
 * and hands the sale to the offline order service before saving it. A failing step returns false
 * and skips every later step, including the save. StoreAndPrintAsync stores the sale and prints
 * the invoice only when the global setting asks for it and the user confirms.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.SaleEngine.Services;
using Alvono.SaleModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using Lantetec.Domain.ViewModels;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices
{
    public class PayService : BaseSaleService
    {
        private readonly IDialogService _dialogService;
        private readonly IGlobalState _globalState;
        private readonly ILocalizer _localizer;
        private readonly ILogService _logService;
        private readonly INavigationService _navigationService;
        private readonly IBusyService _busyService;
        private readonly IInvoicePrinterService _invoicePrinterService;
        private readonly ISalePageSettings _salePageSettings;
        private readonly ICapacityService _capacityService;
        private readonly ISaleStorageService _saleStorageService;
        private readonly IOfflineOrderService _offlineOrderService;
        private readonly ISaleStorage _saleStorage;
        private readonly ITicketBarcodeRangeService _ticketBarcodeRangeService;
        private readonly IItemFormSchemaRepository _itemFormSchemaRepository;
        private readonly FormService _formService;

        public PayService(
            IDialogService dialogService,
            IGlobalState globalState,
            ILocalizer localizer,
            ILogService logService,
            ISecondDeviceService secondDeviceService,
            IRepository<PromotionSetting> promotionSettingsRepository,
            IPromotionRepository promotionRepository,
            INavigationService navigationService,
            IBusyService busyService,
            IInvoicePrinterService invoicePrinterService,
            ISalePageSettings salePageSettings,
            ICapacityService capacityService,
            ISaleStorageService saleStorageService,
            IOfflineOrderService offlineOrderService,
            ISaleStorage saleStorage,
            IRepository<CardSchema> cardSchemaRepository,
            ITicketBarcodeRangeService ticketBarcodeRangeService,
            FormService formService,
            IItemFormSchemaRepository itemFormSchemaRepository)
            : base(dialogService, globalState, localizer, secondDeviceService, promotionSettingsRepository, promotionRepository, cardSchemaRepository)
        {
            _dialogService = dialogService;
            _globalState = globalState;
            _localizer = localizer;
            _logService = logService;
            _navigationService = navigationService;
            _busyService = busyService;
            _invoicePrinterService = invoicePrinterService;
            _salePageSettings = salePageSettings;
            _capacityService = capacityService;
            _saleStorageService = saleStorageService;
            _offlineOrderService = offlineOrderService;
            _saleStorage = saleStorage;
            _ticketBarcodeRangeService = ticketBarcodeRangeService;
            _formService = formService;
            _itemFormSchemaRepository = itemFormSchemaRepository;
        }

		public PaymentViewModel PaymentViewModel { get; set; }

		public async Task<bool> BeforePay(Sale sale)
		{
            // The sale stays disabled while the checks run; the finally block turns it back on for
            // every exit, whether an early return or an exception.
            sale.IsEnabled = false;
            try
            {
                // An empty cart ends the check before totals, forms, ticketing or the save run.
                if (sale.SaleLines.Count == 0)
                {
                    await _dialogService.Message(_localizer.Translate("CartIsEmpty"), "", "");
                    return false;
                }

				// Totals are recalculated before the form and ticketing steps and before the sale
				// is saved.
				await UpdateTotals(sale);

                // A null answer from any form aborts the payment, and FormData on the sale is left
                // as it was.
                if (!await HandleFormDataPerSale(sale))
                {
                    return false;
                }

                // The ticketing steps run only when the solution is configured as a ticketing POS.
                if (_globalState.SolutionConfig.IsTicketingPOS)
                {
                    if (!await TicketingBeforePay(sale))
                    {
                        return false;
                    }
                }

                // The save is reached only after every earlier step succeeded.
                await _saleStorage.SaveAsync(sale);
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false instead of being rethrown.
                _logService.Exception<BaseSaleService>(ex, false);
                return false;
            }
            finally
            {
                sale.IsEnabled = true;
            }

            return true;
		}

        public async Task<bool> StoreAndPrintAsync(Sale sale, bool showProgressDialog = true)
        {
            // If storing fails, the user is not asked about printing and false is returned.
            if (!await _saleStorageService.StoreSale(sale, showProgressDialog)) return false;

            // Printing needs both the global flag and the user's confirmation: with the flag off
            // no dialog appears; with it on, the Confirm answer decides.
            var ask = _globalState.AskPrintInvoice;
            if (ask)
            {
                ask = await _dialogService.Confirm(_localizer.Translate("InvoicePrintingConfirm"));
            }

            if (ask)
            {
                await _invoicePrinterService.PrintInvoice(sale);
            }

            return true;
        }

        /// <summary>
        /// Runs capacity reservation, validity stamping, barcode assignment and offline handling in
        /// that order, each only after the previous one succeeded.
        /// </summary>
        private async Task<bool> TicketingBeforePay(Sale viewModel)
        {
            // Refund sales skip every ticketing step.
            if (viewModel.IsRefund)
            {
                return true;
            }

            // The reservation runs through the busy service on the main thread; if it does not
            // succeed, validity times and barcodes are left untouched.
            if (!(await _busyService.BusyCallOnMainThread(() => _capacityService.Reserve(viewModel))).IsSuccess)
            {
                await _dialogService.MessageTranslated("CapacityReservationFailed", "Message", "OK");

                return false;
            }

            foreach (SaleLine line in viewModel.SaleLines)
            {
                // Only lines with a validity duration get times filled, and values already present
                // are kept. Example: ValidFrom 10:00 with 90 minutes gives ValidTill 11:30; with
                // no ValidFrom, the current time is used as the start.
                if (line.TicketDetails?.ValidTimeInMinutes != null)
                {
                    if (!line.TicketDetails.ValidFrom.HasValue)
                        line.TicketDetails.ValidFrom = DateTime.Now;
                    if (!line.TicketDetails.ValidTill.HasValue)
                        line.TicketDetails.ValidTill = line.TicketDetails.ValidFrom + TimeSpan.FromMinutes((double)line.TicketDetails.ValidTimeInMinutes);
                }
            }

            // A barcode failure shows a message and stops before the offline order step.
            if (!_ticketBarcodeRangeService.AssignGeneratedBarcodes(viewModel))
            {
                await _dialogService.MessageTranslated("GenerateBarcodesFailed");
                return false;
            }

            _offlineOrderService.HandlePayment(viewModel);

            return true;
        }

        /// <summary>
        /// Builds one form entry for each active POS form schema that applies to the sale and
        /// stores the list on the sale.
        /// </summary>
        private async Task<bool> HandleFormDataPerSale(Sale viewModel)
        {
            var saleItemIds = viewModel.SaleLines.Select(sl => sl.ItemId).ToList();

            // A schema applies when it lists no items at all, or lists at least one item in the
            // sale. Example: sale items {3, 7} match a schema listing {5, 7} but not one listing
            // {4}.
            var schemas = _itemFormSchemaRepository.GetAll(s => s.IsActive && s.Type == Alvono.Base.Common.Enums.ItemFormSchemaType.Pos).ToList().Where(
                schema =>
                    !schema.FormSchemaItems.Any() ||
                    schema.FormSchemaItems.Any(
                        si => saleItemIds.Contains(si.ItemId))).ToList();

            var forms = new System.Collections.Generic.List<Alvono.Base.PosTicket.PosTicketFormData>();

            foreach (var formSchema in schemas)
            {
                // A null result for any schema returns false at once, so the forms collected so
                // far are discarded.
                var data = await _formService.GetItemFormFieldsAsDictionary(formSchema.ItemFormFields, formSchema.Name);
                if (data == null)
                {
                    return false;
                }

                forms.Add(new Alvono.Base.PosTicket.PosTicketFormData()
                {
                    Id = (int)formSchema.Id,
                    Name = formSchema.Name,
                    Data = data
                });
            }

            // FormData is replaced as a whole; when no schema applies, it becomes an empty list.
            viewModel.FormData = forms;

            return true;
        }
    }
}
