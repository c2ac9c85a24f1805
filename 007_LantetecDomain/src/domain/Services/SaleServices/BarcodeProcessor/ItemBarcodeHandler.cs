/*
 * Offers the barcode to the add-item service as an item code on the given sale; if that service
 * reports it was not handled, the barcode goes to the next handler, and since this handler is
 * built last in the chain, false comes back.
 */
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;

namespace Lantetec.Domain.Services.SaleServices.BarcodeProcessor
{
    public class ItemBarcodeHandler : BarcodeProcessorHandler
    {
        private readonly AddItemService _addItemService;

        public ItemBarcodeHandler(ILogService logService, AddItemService addItemService) : base(logService)
        {
            _addItemService = addItemService;
        }

        public override async Task<bool> Handle(string barcode, Sale sale)
        {
            var processed = await LogAsync(() => { return _addItemService.ProcessItemBarcode(barcode, sale); });

            if (!processed)
                processed = await base.Handle(barcode, sale);

            return processed;
        }
    }
}
