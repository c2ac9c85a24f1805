/*
 * Keypad dialog view model whose only state is the Amount string; its setter raises a change
 * notification only when the new text differs by ordinal comparison, so re-entering identical text
 * causes no UI refresh.
 */
using System;
using Alvono.Forms;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;

namespace Lantetec.Domain.ViewModels.Dialogs
{
    public class NumericKeypadDialogViewModel : InputDialogViewModel<string>
    {
        private string _amount;
        public NumericKeypadDialogViewModel(ILocalizer localizer) : base(localizer)
        {
        }

        public string Amount
        {
            get => _amount;
            set
            {
                if (string.Equals(_amount, value, StringComparison.Ordinal)) return;
                _amount = value;
                RaisePropertyChanged();
            }
        }
    }
}
