/*
 * Offers the barcode to the sale service as a promotion trigger on the sale; as the first link in
 * the chain it sees every barcode, and any it does not handle moves on to the next handler.
 */
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;

namespace Lantetec.Domain.Services.SaleServices.BarcodeProcessor
{
    public class PromotionTriggerBarcodeHandler : BarcodeProcessorHandler
    {
        private readonly SaleService _saleService;

        public PromotionTriggerBarcodeHandler(ILogService logService, SaleService saleService) : base(logService)
        {
            _saleService = saleService;
        }

        public override async Task<bool> Handle(string barcode, Sale sale)
        {
            var processed = await LogAsync(() => { return _saleService.ProcessPromotionTriggerBarcode(barcode, sale); });
            
            if (!processed)
                processed = await base.Handle(barcode, sale);
            
            return processed;
        }
    }
}
