using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;

namespace Alvono.Forms.ViewModels.Modal
{
    /// <summary>A decimal input on a calculator key pad; <see cref="Result"/> is the amount that was entered.</summary>
    public class CalculatorInputDialogViewModel : DecimalInputDialogViewModel
    {
        public CalculatorInputDialogViewModel(ILocalizer localizer, INavigationService navigationService, CommandFactory commandFactory) : base(localizer)
        {
        }
    }
}
