/*
 * Wires up the barcode chain and acts as its entry point: PrepareChain links six handlers behind
 * this object, and calling the inherited Handle on it forwards the barcode to the first of them.
 * PrepareChain must run before Handle, since until then there is no next handler and Handle
 * returns false. The constructor only stores the services the handlers are built from.
 */
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.ViewModels;

namespace Lantetec.Domain.Services.SaleServices.BarcodeProcessor
{
    public class BarcodeProcessorService : BarcodeProcessorHandler
    {
        private readonly ILogService _logService;
        private readonly ITransactionDescriptor _transactionDescriptor;
        private readonly IGlobalState _globalState;
        private readonly IDialogService _dialogService;
        private readonly ILocalizer _localizer;
        private readonly IRepository<CardSchema> _cardSchemaRepository;
        private readonly CustomerService _customerService;
        private readonly LoyaltyService _loyaltyService;
        private readonly SaleService _saleService;
        private readonly RefundService _refundService;
        private readonly OrderService _orderService;
        private readonly AddItemService _addItemService;

        public BarcodeProcessorService(ILogService logService, ITransactionDescriptor transactionDescriptor, IGlobalState globalState, IDialogService dialogService, 
            ILocalizer localizer, IRepository<CardSchema> cardSchemaRepository, CustomerService customerService, LoyaltyService loyaltyService, SaleService saleService,
            RefundService refundService, OrderService orderService, AddItemService addItemService) : base(logService)
        {
            _logService = logService;
            _transactionDescriptor = transactionDescriptor;
            _globalState = globalState;
            _dialogService = dialogService;
            _localizer = localizer;
            _cardSchemaRepository = cardSchemaRepository;
            _customerService = customerService;
            _loyaltyService = loyaltyService;
            _saleService = saleService;
            _refundService = refundService;
            _orderService = orderService;
            _addItemService = addItemService;
        }

        /// <summary>
        /// Order matters: promotion triggers are tried first and item lookup last, so a barcode
        /// that several handlers could accept goes to the earliest one. Calling this again builds
        /// fresh handlers and replaces the chain, because SetNext overwrites the link.
        /// </summary>
        public void PrepareChain(AirportSaleViewModel airportSaleViewModel, SaleViewModel saleViewModel)
        {
            // Each SetNext returns its argument, so every call links the handler just built to the
            // next one; the loyalty handler is built without the activation flag and so keeps its
            // default of allowing activation.
            SetNext(new PromotionTriggerBarcodeHandler(_logService, _saleService))
                .SetNext(new SaleBarcodeHandler(_logService, _transactionDescriptor, _refundService, saleViewModel))
                .SetNext(new AirportSaleBarcodeHandler(_logService, saleViewModel, airportSaleViewModel))
                .SetNext(new TicketingOrderBarcodeHandler(_logService, _globalState, _orderService))
                .SetNext(new LoyaltyCardBarcodeHandler(_logService, _dialogService, _localizer, _cardSchemaRepository, _customerService, _loyaltyService))
                .SetNext(new ItemBarcodeHandler(_logService, _addItemService))
                ;
        }
    }
}
