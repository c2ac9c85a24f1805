/*
 * Represents one row of a barcode list: an item with a quantity and unit price, where Amount is
 * computed as Qty times Price. Amount has no backing field, so the Qty and Price setters raise its
 * change notification themselves and bound views refresh the total.
 */
using Alvono.Base;
using Lantetec.Domain.Data.Partial;

namespace Lantetec.Domain.Models
{
    public class BarcodeListItem : BindableBase
    {
        private Item _item;
        private decimal _qty;
        private decimal _price;

        public Item Item
        {
            get => _item;
            set
            {
                if (Equals(_item, value)) return;
                _item = value;
                RaisePropertyChanged();
            }
        }

        public decimal Qty
        {
            get => _qty;
            set
            {
                if (decimal.Equals(_qty, value)) return;
                _qty = value;
                RaisePropertyChanged(nameof(Amount));
                RaisePropertyChanged();
            }
        }

        public decimal Price
        {
            get => _price;
            set
            {
                if (decimal.Equals(_price, value)) return;
                _price = value;
                RaisePropertyChanged(nameof(Amount));
                RaisePropertyChanged();
            }
        }

        public decimal Amount => Qty * Price;

        internal void IncreaseQty(int qty = 1)
        {
            // Goes through the Qty setter, so the equality check and notifications apply; with the
            // default step, Qty 2 becomes 3.
            Qty += qty;
            RaisePropertyChanged(nameof(Amount));
        }
    }
}
