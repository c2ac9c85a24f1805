using Alvono.Base;
using Alvono.SaleModel;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>An item found by SearchItemViewModel, with the stock the back office reports for it.</summary>
    public class SaleItemViewModel : BindableBase
    {
        private int _quantity;

        public SaleItemViewModel(SaleItem saleItem)
        {
            SaleItem = saleItem;
        }

        public SaleItem SaleItem { get; }

        public int Quantity { get => _quantity; set => SetProperty(ref _quantity, value); }
    }
}
