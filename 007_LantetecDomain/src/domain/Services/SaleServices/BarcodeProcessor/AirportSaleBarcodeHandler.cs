/*
 * Takes a scanned barcode as flight information when the sale view shows the airport section,
 * loading it into the airport view model; otherwise it passes the barcode to the next handler in
 * the chain.
 */
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;
using Alvono.SaleModel;
using Lantetec.Domain.ViewModels;

namespace Lantetec.Domain.Services.SaleServices.BarcodeProcessor
{
    public class AirportSaleBarcodeHandler : BarcodeProcessorHandler
    {
        private readonly SaleViewModel _saleViewModel;
        private readonly AirportSaleViewModel _airportSaleViewModel;

        public AirportSaleBarcodeHandler(ILogService logService, SaleViewModel saleViewModel, AirportSaleViewModel airportSaleViewModel) : base(logService)
        {
            _saleViewModel = saleViewModel;
            _airportSaleViewModel = airportSaleViewModel;
        }

        public override async Task<bool> Handle(string barcode, Sale sale)
        {
            var processed = await LogAsync(() =>
            {
                // Only this visibility flag decides: while it is set, every barcode is consumed
                // here and later handlers never see it.
                if (_saleViewModel.IsAirportVisible)
                {
                    _airportSaleViewModel.LoadFlightInfo(barcode);
                    return Task.FromResult(true);
                }

                return Task.FromResult(false);
            });
            
            if (!processed)
            {
                processed = await base.Handle(barcode, sale);
            }

            return processed;
        }
    }
}
