/*
 * Bindable selection of a ticket category with a price id, description, price and quantity. Each
 * setter returns early when the value is unchanged; otherwise it stores the value and raises a
 * change notice. Setting Price also notifies PriceText, which has no setter of its own and formats
 * the price to two decimals.
 */
using System;
using Alvono.Base;

namespace Alvono.SaleModel
{
    public class SaleTicketCategorySelection : Bindable
    {
        private int _ticketCategoryId;
        private int _itemPriceId;
        private string _description;
        private decimal _price;
        private int _quantity;

        public int TicketCategoryId
        {
            get => _ticketCategoryId;
            set
            {
                if (_ticketCategoryId == value)
                    return;

                _ticketCategoryId = value;
                RaisePropertyChanged();
            }
        }

        public int ItemPriceId
        {
            get => _itemPriceId;
            set
            {
                if (_itemPriceId == value)
                    return;

                _itemPriceId = value;
                RaisePropertyChanged();
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                // Ordinal comparison, so a change only in letter case still counts as a change;
                // two nulls count as equal.
                if (String.Equals(_description, value, StringComparison.Ordinal))
                    return;

                _description = value;
                RaisePropertyChanged();
            }
        }

        public decimal Price
        {
            get => _price;
            set
            {
                // Decimal.Equals compares numeric value, so going from 1.0 to 1.00 raises nothing.
                if (Decimal.Equals(_price, value))
                    return;

                _price = value;
                RaisePropertyChanged(nameof(PriceText));
                RaisePropertyChanged();
            }
        }

        public int Quantity
        {
            get => _quantity;
            set
            {
                if (_quantity == value)
                    return;

                _quantity = value;
                RaisePropertyChanged();
            }
        }

        public string PriceText => Alvono.Base.Common.Enums.GlobalConstants.FormatCurrencyString(Price, 2);
    }
}
