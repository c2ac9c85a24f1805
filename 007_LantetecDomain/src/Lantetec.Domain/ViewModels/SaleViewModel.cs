using Alvono.Forms.ViewModels.Base;
using Alvono.SaleModel;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>The till's sale screen model, as far as the domain services call it: the sale on screen, replaced by a refund or a restored sale.
    /// (The sale page of the main POS app is not part of this repository.)</summary>
    public class SaleViewModel : ViewModelBase
    {
        private Sale _sale;

        public Sale Sale { get => _sale; private set => SetProperty(ref _sale, value); }

        public void SetSale(Sale sale)
        {
            Sale = sale;
        }
    }
}
