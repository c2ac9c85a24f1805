using Alvono.Forms.ViewModels.Base;
using Alvono.SaleModel;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>The till's sale screen model, as far as the domain services call it: the sale on screen, replaced by a refund or a restored sale.
    /// (The sale page of the main POS app is not part of this repository.)</summary>
    public class SaleViewModel : ViewModelBase
    {
        private Sale _sale;

        public Sale Sale { get => _sale; set => SetProperty(ref _sale, value); }

        /// <summary>The airport screen (flight of the sale) is shown instead of the sale.</summary>
        public bool IsAirportVisible { get; set; }

        public event System.EventHandler SaleFinished;

        public void RaiseSaleFinished()
        {
            SaleFinished?.Invoke(this, System.EventArgs.Empty);
        }

        public void SetSale(Sale sale)
        {
            Sale = sale;
        }
    }
}
