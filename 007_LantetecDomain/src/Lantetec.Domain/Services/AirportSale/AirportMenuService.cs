using System.Collections.Generic;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Lantetec.Domain.ViewModels;

namespace Lantetec.Domain.Services.AirportSale
{
    /// <summary>
    /// The tiles of the airport screen, shown before a sale in airport mode: a sale to an arriving passenger, a sale without
    /// boarding card, a sale taken from hold; each runs the airport view model's action of that name.
    /// </summary>
    public class AirportMenuService
    {
        private readonly ILocalizer _localizer;
        private AirportSaleViewModel _viewModel;

        public AirportMenuService(ILocalizer localizer)
        {
            _localizer = localizer;
        }

        public void SetViewModel(AirportSaleViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public TileGroupSource Build()
        {
            return new TileGroupSource(new List<TileMenuItem>
            {
                new TileMenuItem(() => _viewModel.AirportArrivalSale(), _localizer.Translate("AirportArrivalSale")),
                new TileMenuItem(() => _viewModel.AirportNoBoardingCardSale(), _localizer.Translate("AirportNoBoardingCardSale")),
                new TileMenuItem(async () => await _viewModel.AirportTransactionFromHold(), _localizer.Translate("AirportTransactionFromHold"))
            });
        }
    }
}
