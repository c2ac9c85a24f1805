using System.Linq;
using Alvono.Base.Extensions;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>Spreads a number of units over the items (meals of a menu, lines of an order): at most <see cref="TotalQuantity"/> in all, when it is set.</summary>
    public class SelectQuantityViewModel : InputDialogViewModel<int>
    {
        private ObservableCollectionEx<QuantityItem> _items = new ObservableCollectionEx<QuantityItem>();
        private int _totalQuantity;

        public SelectQuantityViewModel(ILocalizer localizer) : base(localizer) { }

        public ObservableCollectionEx<QuantityItem> Items { get => _items; set => SetProperty(ref _items, value); }
        public int TotalQuantity { get => _totalQuantity; set => SetProperty(ref _totalQuantity, value); }

        protected override bool IsValid()
        {
            var selected = Items.Sum(i => i.Quantity);
            if (TotalQuantity > 0 && selected != TotalQuantity)
            {
                ValidationMessage = string.Format(_localizer.Translate("SelectQuantityOf"), TotalQuantity);
                return false;
            }
            Result = (int)selected;
            return true;
        }
    }
}
