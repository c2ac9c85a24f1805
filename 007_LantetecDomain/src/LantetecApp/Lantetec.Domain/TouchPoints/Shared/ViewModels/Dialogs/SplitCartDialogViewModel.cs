/*
 * Lets the user choose how much of each sale line to split off. The dialog edits a copy of the
 * sale whose lines start at quantity zero, with MaxQty taken from the original line of the same
 * Guid, while OriginalSale keeps the caller's object. The add and subtract commands step the
 * selected line by one between zero and its original quantity and move its related line with it.
 * For refunds of fractional quantities they jump straight between zero and the full amount. The
 * two all-line commands set every line to zero or back to its original. Copy and original lines
 * are matched by index, so both lists must keep the same order.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Alvono.SaleModel;
using System.Windows.Input;
using Alvono.Base.Extensions;
using Alvono.Forms;
using Alvono.Forms.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Xamarin.Forms;

namespace Lantetec.Domain.ViewModels.Dialogs
{
    public class SplitCartDialogViewModel : InputDialogViewModel<Sale>
    {
        private string _userInfo;
        private bool _isRefund;

        public SplitCartDialogViewModel(
            Sale sale,
            string title,
            string userInfo,
            ILocalizer localizer, 
            bool isRefund = false) : 
            
            base(sale.Copy(), localizer)
        {
            // The base holds the copy as Result, which Sale exposes. OriginalSale keeps the
            // caller's sale as the source of limits and restored details.
            DialogTitle = title;
            UserInfo = userInfo;

            OriginalSale = sale;

            _isRefund = isRefund;
            
            // Every line of the copy starts at zero. MaxQty records the original quantity, matched
            // here by Guid rather than by index.
            Sale.SaleLines.ForEach(saleLine => {
                saleLine.Qty = 0;
                saleLine.MaxQty = OriginalSale.SaleLines.FirstOrDefault(c => c.Guid == saleLine.Guid).Qty;
            });

            AddAmountCommand = new Command(() => IncSelectedLineAmount());
            SubAmountCommand = new Command(() => DecSelectedLineAmount());
            AddAllAmountCommand = new Command(() => AddAllAmount());
            SubAllAmountCommand = new Command(() => DecAllAmount());
        }
              
        private void DecAllAmount()
        {         
            foreach (var item in Sale.SaleLines)
            {
                item.Qty = 0;
            }
        }

        /// <summary>
        /// Restores each quantity and a fresh copy of its details by position i, which relies on
        /// the copy keeping the original line order.
        /// </summary>
        private void AddAllAmount()
        {                
            for (int i = 0; i < Sale.SaleLines.Count; i++)
            {
                Sale.SaleLines[i].Qty = OriginalSale.SaleLines[i].Qty;
                Sale.SaleLines[i].SaleLineDetails = OriginalSale.SaleLines[i].SaleLineDetails.Copy();                
            }
        }

        public void DecSelectedLineAmount()
        {
            if (Sale.SelectedSaleLine != null)
            {
                // A related line changes only through the line it belongs to, so selecting one and
                // subtracting does nothing.
                if (Sale.SelectedSaleLine.IsRelatedSaleLine)
                {
                    return;
                }

                var origSaleIndex = Sale.SaleLines.IndexOf(Sale.SelectedSaleLine);
                var origLine = OriginalSale.SaleLines[origSaleIndex];

                if (Sale.SelectedSaleLine.Qty > 0)
                {
                    // For refunds a fractional original quantity is not stepped, so the line drops
                    // straight to zero. For example, an original 2.5 goes from 2.5 to 0, while an
                    // original 3 goes 3, 2, 1, 0.
                    if (_isRefund && origLine.Qty != Math.Truncate(origLine.Qty))
                    {
                        Sale.SelectedSaleLine.Qty = 0;
                    }
                    else
                    {
                        Sale.SelectedSaleLine.Qty--;
                    }
                }

                // The related line follows its parent down by the same rule, checked against its
                // own original quantity.
                if (Sale.SelectedSaleLine.HasRelatedSaleLine)
                {
                    var origRelatedSaleIndex = Sale.SaleLines.IndexOf(Sale.SelectedSaleLine.RelatedSaleLine);
                    var origLine2 = OriginalSale.SaleLines[origRelatedSaleIndex];

                    if (Sale.SelectedSaleLine.RelatedSaleLine.Qty > 0)
                    {
                        if (_isRefund && origLine2.Qty != Math.Truncate(origLine2.Qty))
                        {
                            Sale.SelectedSaleLine.RelatedSaleLine.Qty = 0;
                        }
                        else
                        {
                            Sale.SelectedSaleLine.RelatedSaleLine.Qty--;
                        }
                    }
                }
            }
        }

        public void IncSelectedLineAmount()
        {
            if (Sale.SelectedSaleLine != null)
            {                
                // As with subtracting, a related line is raised only through its parent.
                if (Sale.SelectedSaleLine.IsRelatedSaleLine)
                {
                    return;
                }

                var origSaleIndex = Sale.SaleLines.IndexOf(Sale.SelectedSaleLine);
                var origLine = OriginalSale.SaleLines[origSaleIndex];
                var origQty = OriginalSale.SaleLines[origSaleIndex].Qty;

                // The line is capped at its original quantity. For example, with an original of 3
                // and a current value of 3, the line is left untouched.
                if (Sale.SelectedSaleLine.Qty < origQty)
                {
                    if (_isRefund && origLine.Qty != Math.Truncate(origLine.Qty))
                    {
                        Sale.SelectedSaleLine.Qty = origLine.Qty;
                    }
                    else
                    {
                        Sale.SelectedSaleLine.Qty++;
                    }

                    // The last detail entry is replaced with a copy of the original's entry at the
                    // same position, and then the line is refreshed. Subtracting does not touch
                    // the details.
                    Sale.SelectedSaleLine.SaleLineDetails[Sale.SelectedSaleLine.SaleLineDetails.Count-1] = OriginalSale.SaleLines[origSaleIndex].SaleLineDetails[Sale.SelectedSaleLine.SaleLineDetails.Count - 1].Copy();

                    Sale.SelectedSaleLine.RefreshSaleLine();                    
                }

                if (Sale.SelectedSaleLine.HasRelatedSaleLine)
                {
                    var origRelatedSaleIndex = Sale.SaleLines.IndexOf(Sale.SelectedSaleLine.RelatedSaleLine);
                    var origQty2 = OriginalSale.SaleLines[origRelatedSaleIndex].Qty;

                    if (Sale.SelectedSaleLine.RelatedSaleLine.Qty < origQty2)
                    {
                        var origLine2 = OriginalSale.SaleLines[origRelatedSaleIndex];
                        if (_isRefund && origLine2.Qty != Math.Truncate(origLine2.Qty))
                        {
                            Sale.SelectedSaleLine.RelatedSaleLine.Qty = origLine2.Qty;
                        }
                        else
                        {
                            Sale.SelectedSaleLine.RelatedSaleLine.Qty++;
                        }                            
                    }
                }
            }
        }

        public Sale Sale => Result as Sale;

        public string UserInfo
        {
            get { return _userInfo; }
            private set
            {
                if (string.Equals(_userInfo, value, StringComparison.Ordinal))
                {
                    return;
                }

                _userInfo = value;
                RaisePropertyChanged(nameof(UserInfo));
            }
        }
        public Sale OriginalSale { get; }

        public ICommand AddAmountCommand { get; }
        public ICommand SubAmountCommand { get; }
        public ICommand AddAllAmountCommand { get; }
        public ICommand SubAllAmountCommand { get; }

        protected override bool IsValid()
        {            
            // At least one line must have a positive Amount, so a split with every quantity at
            // zero is not valid.
            var result = Sale.SaleLines.Sum(c => c.Amount) > 0;

            return result && base.IsValid();
        }
    }
}
