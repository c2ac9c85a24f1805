/*
 * Bindable result holding two item collections, a total and a success flag. Each setter returns
 * early when the new value equals the current one, so change notifications fire only on real
 * changes.
 */
using Alvono.Base;
using Alvono.Base.Extensions;

namespace Lantetec.Domain.Models
{
    public class SpecificationResult : BindableBase
    {
        private ObservableCollectionEx<QuantityItem> currencyList = new ObservableCollectionEx<QuantityItem>();
        public ObservableCollectionEx<QuantityItem> CurrencyList
        {
            get => currencyList;
            // The setter is private, so outside code keeps the initial list instance and changes
            // its items rather than replacing the whole list.
            private set
            {
                // The static Equals compares against the current value read through the getter,
                // and it also handles a null on either side.
                if (Equals(CurrencyList, value))
                {
                    return;
                }
                currencyList = value; 
                RaisePropertyChanged(nameof(CurrencyList));
            }
        }

        private ObservableCollectionEx<QuantityItem> eurList = new ObservableCollectionEx<QuantityItem>();

        public ObservableCollectionEx<QuantityItem> EurList
        {
            get => eurList;
            // Like CurrencyList, this list can only be replaced from inside the class.
            private set
            {
                if (Equals(EurList, value))
                {
                    return;
                }
                eurList = value; 
                RaisePropertyChanged(nameof(EurList));
            }
        }

        private decimal primaryTotal;

        public decimal PrimaryTotal
        {
            get => primaryTotal;
            set
            {
                // decimal.Equals compares numeric value, so changing 1.0m to 1.00m raises no
                // notification even though the scale differs.
                if (decimal.Equals(primaryTotal, value))
                {
                    return;
                }
                primaryTotal = value;
                RaisePropertyChanged(nameof(PrimaryTotal));
            }
        }

        private bool success;

        public bool Success
        {
            get => success;
            set
            {
                // Setting the same flag twice raises the notification only once.
                if (success == value)
                {
                    return;
                }
                success = value;
                RaisePropertyChanged(nameof(Success));
            }
        }
    }
}
