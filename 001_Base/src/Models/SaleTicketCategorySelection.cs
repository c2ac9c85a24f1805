/*
 * Bindable model for one ticket category chosen in a sale, holding its price entry id,
 * description, price and quantity. Each setter stores a new value and raises a property-changed
 * notification only when the value actually differs, so bound views refresh without redundant
 * events. PriceText is derived from Price rather than stored, so the Price setter announces it as
 * well.
 */
using Alvono.Base;
using Alvono.Base.Base.Enums;
using Alvono.Base.Common.Enums;
using Alvono.SaleModel;
using System;

namespace Alvono.SaleModel
{
    public class SaleTicketCategorySelection : Bindable
    {
        private int ticketCategoryId;
        public int TicketCategoryId
        {
            get { return this.ticketCategoryId; }
            set
            {
                if (ticketCategoryId != value)
                {
                    this.ticketCategoryId = value;
                    this.RaisePropertyChanged("TicketCategoryId");
                }
            }
        }

        private int itemPriceId;
        public int ItemPriceId
        {
            get { return this.itemPriceId; }
            set
            {
                if (itemPriceId != value)
                {
                    this.itemPriceId = value;
                    this.RaisePropertyChanged("ItemPriceId");
                }
            }
        }

        private string description;
        public string Description
        {
            get { return this.description; }
            set
            {
                // The comparison is ordinal, so a change in letter case alone still counts as new
                // and raises the notification; two nulls count as equal.
                if (!String.Equals(description, value, StringComparison.Ordinal))
                {
                    this.description = value;
                    this.RaisePropertyChanged("Description");
                }
            }
        }

        private decimal price;
        public decimal Price
        {
            get { return this.price; }
            set
            {
                if (!Decimal.Equals(price, value))
                {
                    this.price = value;
                    // PriceText has no setter of its own and is announced here; without this line
                    // a bound price label would keep showing the old formatted amount.
                    this.RaisePropertyChanged("PriceText");
                    this.RaisePropertyChanged("Price");
                }
            }
        }

        private int quantity;
        public int Quantity
        {
            get { return this.quantity; }
            set
            {
                if (quantity != value)
                {
                    this.quantity = value;
                    this.RaisePropertyChanged("Quantity");
                }
            }
        }

        public string PriceText
        {
            // Recomputed from Price on every read through GlobalConstants.FormatCurrencyString, so
            // it cannot fall out of step with Price.
            get { return GlobalConstants.FormatCurrencyString(Price, 2); }
        }
    }
}
