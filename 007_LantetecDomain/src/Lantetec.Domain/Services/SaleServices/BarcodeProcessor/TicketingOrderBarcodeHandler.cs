/*
 * Lets the order service process a scanned barcode as a ticketing order, and falls back to the
 * base handler's chain when it is not handled.
 */
using System;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services.SaleServices.BarcodeProcessor
{
    public class TicketingOrderBarcodeHandler : BarcodeProcessorHandler
    {
        private readonly IGlobalState _globalState;
        private readonly OrderService _orderService;
        public TicketingOrderBarcodeHandler(ILogService logService, IGlobalState globalState, OrderService orderService) : base(logService)
        {
            _globalState = globalState;
            _orderService = orderService;
        }

        public override async Task<bool> Handle(string barcode, Sale sale)
        {
            var executed = await LogAsync(() =>
            {
                // On a POS not configured for ticketing, the barcode is never given to the order
                // service.
                if (!_globalState.SolutionConfig.IsTicketingPOS)
                {
                    return Task.FromResult(false);
                }

                // The order service's own boolean decides whether this handler counts the barcode
                // as handled.
                return _orderService.ProcessOrderBarcode(barcode, sale);
            });
            // Reached both on a non-ticketing POS and when the order service returns false.
            if (!executed)
            {
                executed = await base.Handle(barcode, sale);
            }

            return executed;
        }
    }
}
