/*
 * Tries to treat a scanned barcode as a ticket to refund against the current sale, and passes it
 * down the handler chain if it is not one. The transaction descriptor parses the barcode. A
 * non-null descriptor drives a refund through the refund service, and a successful refund replaces
 * the sale shown by the view model.
 */
using System;
using System.Threading.Tasks;
using Alvono.Base.Common.Enums;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.ViewModels;

namespace Lantetec.Domain.Services.SaleServices.BarcodeProcessor
{
    public class SaleBarcodeHandler : BarcodeProcessorHandler
    {
        private readonly ITransactionDescriptor _transactionDescriptor;
        private readonly RefundService _refundService;
        private readonly SaleViewModel _saleViewModel;
        public SaleBarcodeHandler(ILogService logService, ITransactionDescriptor transactionDescriptor, RefundService refundService, SaleViewModel saleViewModel) : base(logService)
        {
            _transactionDescriptor = transactionDescriptor;
            _refundService = refundService;
            _saleViewModel = saleViewModel;
        }

        public override async Task<bool> Handle(string barcode, Sale sale)
        {
            var executed = await LogAsync(async () =>
            {
                var descriptor = _transactionDescriptor.FromTicketBarcode(barcode);
                if (descriptor != null)
                {
                    var result = await _refundService.Refund(sale, false, descriptor);
                    if (result.Result == PosTicketReservationEnum.Success)
                    {
                        // Only a Success result updates the view model, so a failed refund leaves
                        // the displayed sale as it was.
                        _saleViewModel.SetSale(result.RefundedSale);
                    }

                    // Returns true whatever the refund result, so a recognised ticket barcode is
                    // never offered to later handlers.
                    return true;
                }

                return false;
            });
            // False here means the barcode did not parse as a ticket, so the base handler gets its
            // turn.
            if (!executed)
            {
                executed = await base.Handle(barcode, sale);
            }

            return executed;
        }
    }
}
