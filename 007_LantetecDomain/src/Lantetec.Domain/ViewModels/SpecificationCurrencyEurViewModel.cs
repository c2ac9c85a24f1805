/*
 * Quantity-entry dialog that switches the inherited Items list between two lists held in Result: a
 * currency list and a EUR list. Switching to the currency list allows decimal entry and hides the
 * total. Switching to the EUR list forbids decimals and shows the total. Each switch also sets the
 * dialog title from the matching title property. AddQuantityAction writes the keypad number into
 * the selected item and moves on to the next one.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;

namespace Lantetec.Domain.ViewModels
{
    public class SpecificationCurrencyEurViewModel : QuantityItemsViewModel
    {
        private SpecificationResult _result;
        private bool _currencyIsEnabled;
        private string _titleCurrency;
        private string _titleEur;

        public SpecificationCurrencyEurViewModel(
            ILocalizer localizer,
            IMainThreadService mainThreadService,
            IAppMessageService appMessageService,
            CommandFactory commandFactory)
            : base(localizer, mainThreadService, commandFactory, appMessageService)
        {
            Result = new SpecificationResult();
            TotalIsVisible = true;
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Currency mode is enabled only when Result.CurrencyList has entries. This is read
            // after base initialization and before the inherited EUR-list command runs.
            CurrencyIsEnabled = Result.CurrencyList.Any();
            SetEurListActiveActionCommand.Execute(null);
        }

        protected override bool IsValid()
        {
            // Copies the dialog outcome into Result before base validation, so the returned
            // SpecificationResult carries it.
            Result.Success = DialogResultSuccess;
            return base.IsValid();
        }


        public SpecificationResult Result
        {
            get => _result;
            private set
            {
                if (Equals(_result, value)) return;
                _result = value;
                RaisePropertyChanged();
            }
        }

        public bool CurrencyIsEnabled
        {
            get => _currencyIsEnabled;
            private set
            {
                if (_currencyIsEnabled == value) return;
                _currencyIsEnabled = value;
                RaisePropertyChanged();
            }
        }

        public string TitleCurrency
        {
            get => _titleCurrency;
            set
            {
                if (string.Equals(_titleCurrency, value, System.StringComparison.Ordinal)) return;
                _titleCurrency = value;
                RaisePropertyChanged();
            }
        }

        public string TitleEur
        {
            get => _titleEur;
            set
            {
                if (string.Equals(_titleEur, value, System.StringComparison.Ordinal)) return;
                _titleEur = value;
                RaisePropertyChanged();
                // Setting TitleEur also updates the visible title at once, while TitleCurrency
                // only takes effect on the next switch to the currency list.
                DialogTitle = _titleEur;
            }
        }

        public override void SetCurrencyListActive()
        {
            Items.ReplaceRange(Result.CurrencyList);
            DialogTitle = TitleCurrency;
            TotalIsVisible = false;
            AllowDecimal = true;
        }

        public override void SetEurListActive()
        {
            Items.ReplaceRange(Result.EurList);
            DialogTitle = TitleEur;
            TotalIsVisible = true;
            AllowDecimal = false;
        }

        public override void AddQuantityAction()
        {
            // Both parsing calls use the current culture, so in a culture with a comma decimal
            // separator the text 12,5 becomes 12.5. Empty or unparsable text, or no selected item,
            // leaves everything unchanged.
            if (!string.IsNullOrEmpty(NumericKeyPadText) && SelectedItem != null && decimal.TryParse(NumericKeyPadText, out _))
            {
                SelectedItem.Quantity = System.Convert.ToDecimal(NumericKeyPadText, CultureInfo.CurrentCulture);
                NumericKeyPadText = "";
                RefreshSumOfTotal();
                SelectNext();
            }
        }
    }
}
