/*
 * Dialog view model that edits a SaleLine passed in as the dialog result, exposes a ToDelete flag
 * and the line's lock state, and rounds the quantity during validation.
 */
using System;
using Alvono.Forms.Localization;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels.Modal;
using py = System.ValueTuple<string, string>;
using Alvono.SaleModel;

namespace Lantetec.Domain.ViewModels.Dialogs
{
    public class SaleLineInputDialogViewModel : InputDialogViewModel<SaleLine>
    {
        private bool _toDelete;

        public SaleLineInputDialogViewModel(
            SaleLine saleLine,
            ILocalizer localizer)
            : base(saleLine, localizer)
        {
        }

        public SaleLine SaleLine => Result as SaleLine;

        public bool ToDelete
        {
            get => _toDelete;
            set
            {
                if (_toDelete == value) return;
                _toDelete = value;
                RaisePropertyChanged();
            }
        }

        public bool IsNotLocked => SaleLine.IsNotLocked;

        protected override bool IsValid()
        {
            // Qty is rounded in place to two decimals before base validation, so 1.2345 is stored
            // as 1.23 even if validation then fails.
            SaleLine.Qty = Math.Round(SaleLine.Qty, 2);

            return base.IsValid();
        }
    }
}
