/*
 * Dialog view model for splitting a quantity across sale item variants. The two commands take the
 * tapped variant as their parameter, make it the selection and step its Quantity up or down. Each
 * step then re-announces TotalQuantity and TotalPrice, which are summed over the collection on
 * every read. MaxAmount, when set, caps the sum over all variants rather than any single one, and
 * Result hands the variants back as a new list.
 */
using System.Collections.Generic;
using System.Linq;
using Alvono.Base.Extensions;
using Alvono.Forms.Localization;
using Alvono.Forms.Interfaces;
using Alvono.Forms.ViewModels.Modal;
using py = System.ValueTuple<string,string>;
using Alvono.SaleModel;
using Xamarin.Forms;

using Xicommand = System.Windows.Input.ICommand;

namespace Lantetec.Domain.ViewModels.Dialogs
{
    public class SaleItemVariantViewModel : InputDialogViewModel<List<SaleItemVariant>>
    {
        private ObservableCollectionEx<SaleItemVariant> _saleItemVariants = new ObservableCollectionEx<SaleItemVariant>();
        private int? _maxAmount;
        private SaleItemVariant _selectedSaleItemVariant;

        public SaleItemVariantViewModel(
            ILocalizer localizer,
            ILogService logService) : base(localizer)
        {
            // A parameter that is not a SaleItemVariant sets the selection to null, and the
            // decrement then does nothing.
            DecSaleItemVariantAmountCommnad = new Command(param =>
            {
                try
                {
                    SelectedSaleItemVariant = param as SaleItemVariant;
                    DecSelectedAmount();

                }
                catch (System.Exception ex)
                {
                    logService.Exception<SaleItemVariantViewModel>(ex);
                }
            });

            IncSaleItemVariantAmountCommand = new Command(param =>
            {
                try
                {
                    SelectedSaleItemVariant = param as SaleItemVariant;
                    IncSelectedAmount();
                }
                catch (System.Exception ex)
                {
                    logService.Exception<SaleItemVariantViewModel>(ex);
                }
            });
        }

        /// <summary>
        /// Assigns every variant's Price from the supplied function; with a null function each
        /// price becomes 0.
        /// </summary>
        public void SetPrices(System.Func<SaleItemVariant, decimal> getItemPriceFunc)
            => SaleItemVariants.ForEach(c =>
            {
                c.Price = getItemPriceFunc?.Invoke(c) ?? 0M;
            });

        public ObservableCollectionEx<SaleItemVariant> SaleItemVariants
        {
            get => _saleItemVariants;
            set
            {
                if (Equals(SaleItemVariants, value)) return;
                _saleItemVariants = value;
                RaisePropertyChanged(nameof(TotalQuantity));
                RaisePropertyChanged(nameof(TotalPrice));
                RaisePropertyChanged(nameof(Result));
                RaisePropertyChanged();
            }
        }

        public int? MaxAmount
        {
            get => _maxAmount;
            set
            {
                if (Equals(MaxAmount, value)) return;
                _maxAmount = value;
                RaisePropertyChanged();
            }
        }

        public SaleItemVariant SelectedSaleItemVariant
        {
            get => _selectedSaleItemVariant;
            set
            {
                if (Equals(_selectedSaleItemVariant, value)) return;
                _selectedSaleItemVariant = value;
                RaisePropertyChanged();
            }
        }

        public int TotalQuantity => SaleItemVariants.Sum(c => c.Quantity);
        public decimal TotalPrice => SaleItemVariants.Sum(c => c.TotalPrice);

        /// <summary>
        /// ToList builds a new list on each read, so adding or removing entries in it does not
        /// change SaleItemVariants; the variant objects themselves are the same ones.
        /// </summary>
        public List<SaleItemVariant> Result => SaleItemVariants.ToList();

        public void IncSelectedAmount()
        {
            // The cap counts all variants together. With MaxAmount 5 and quantities 3 and 2, the
            // sum is already 5, so no variant can grow until another is decreased. A null
            // MaxAmount means no cap.
            if (SelectedSaleItemVariant != null && (!MaxAmount.HasValue || TotalQuantity < MaxAmount))
            {
                SelectedSaleItemVariant.Quantity++;
                RefreshProperties();
            }
        }

        public void DecSelectedAmount()
        {
            // Quantity never drops below zero through this path.
            if (SelectedSaleItemVariant != null && SelectedSaleItemVariant.Quantity > 0)
            {
                SelectedSaleItemVariant.Quantity--;
                RefreshProperties();
            }
        }

        public void RefreshProperties()
        {
            RaisePropertyChanged(nameof(TotalQuantity));
            RaisePropertyChanged(nameof(TotalPrice));
        }

        public Xicommand DecSaleItemVariantAmountCommnad { get; }
        public Command IncSaleItemVariantAmountCommand { get; }
    }
}
