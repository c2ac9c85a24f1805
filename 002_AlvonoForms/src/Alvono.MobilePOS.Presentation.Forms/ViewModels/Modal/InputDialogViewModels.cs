/*
 * Text-entry dialogs for a string, an int and a decimal. Each keeps the typed text in InputText,
 * and setting DefaultValue writes that value back as invariant text. On OK, the base Close calls
 * Validate, and each IsValid override parses InputText, checks its limits, sets ValidationMessage,
 * and writes Result only when the input passes. KeyPad is fixed per type: Text for strings,
 * Numeric for numbers.
 */
using System.Globalization;
using Alvono.Forms.Localization;

namespace Alvono.Forms.ViewModels.Modal
{
    public class StringInputDialogViewModel : InputDialogViewModel<string>
    {
        private string _title, _placeholder, _inputText;

        public StringInputDialogViewModel(ILocalizer localizer) : base(localizer) { }

        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public string Placeholder { get => _placeholder; set => SetProperty(ref _placeholder, value); }
        public string InputText { get => _inputText; set => SetProperty(ref _inputText, value); }
        public KeyPadEnum KeyPad => KeyPadEnum.Text;

        public override string DefaultValue
        {
            get => base.DefaultValue;
            // The base goes first, so Result and InputText both end up holding the default.
            set { base.DefaultValue = value; InputText = value; }
        }

        /// <summary>
        /// Any text passes, including null or empty; every accepted OK copies InputText into
        /// Result.
        /// </summary>
        protected override bool IsValid()
        {
            Result = InputText;
            return true;
        }
    }

    public class Int32InputDialogViewModel : InputDialogViewModel<int>
    {
        private string _title, _placeholder, _inputText;

        public Int32InputDialogViewModel(ILocalizer localizer) : base(localizer) { }

        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public string Placeholder { get => _placeholder; set => SetProperty(ref _placeholder, value); }
        public string InputText { get => _inputText; set => SetProperty(ref _inputText, value); }
        public KeyPadEnum KeyPad => KeyPadEnum.Numeric;
        public int MinValue { get; set; }
        /// <summary>
        /// MinValue starts at 0, so negative input is refused unless the caller lowers it.
        /// </summary>
        public int MaxValue { get; set; } = int.MaxValue;

        public override int DefaultValue
        {
            get => base.DefaultValue;
            // Written with the invariant culture so the text parses back in IsValid.
            set { base.DefaultValue = value; InputText = value.ToString(CultureInfo.InvariantCulture); }
        }

        protected override bool IsValid()
        {
            // Surrounding spaces are trimmed, and a sign is allowed. "12" passes, while "1,200",
            // "1.5" or null text fail with InvalidNumber.
            if (!int.TryParse(InputText?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            {
                ValidationMessage = _localizer.Translate("InvalidNumber");
                return false;
            }
            // Both bounds are inclusive: with MinValue 1 and MaxValue 10, both 1 and 10 are
            // accepted.
            if (value < MinValue || value > MaxValue)
            {
                ValidationMessage = $"{_localizer.Translate("ValueMustBeBetween")} {MinValue} - {MaxValue}";
                return false;
            }
            // Clears any message left by an earlier failed attempt.
            ValidationMessage = null;
            Result = value;
            return true;
        }
    }

    public class DecimalInputDialogViewModel : InputDialogViewModel<decimal>
    {
        private string _title, _placeholder, _inputText;

        public DecimalInputDialogViewModel(ILocalizer localizer) : base(localizer) { }

        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public string Placeholder { get => _placeholder; set => SetProperty(ref _placeholder, value); }
        public string InputText { get => _inputText; set => SetProperty(ref _inputText, value); }
        public KeyPadEnum KeyPad => KeyPadEnum.Numeric;
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; } = decimal.MaxValue;
        public int DecimalPlaces { get; set; } = 2;

        public override decimal DefaultValue
        {
            get => base.DefaultValue;
            set { base.DefaultValue = value; InputText = value.ToString(CultureInfo.InvariantCulture); }
        }

        protected override bool IsValid()
        {
            // A comma becomes a point, so either decimal separator works, and thousands separators
            // are refused. "1,5" turns into "1.5" and gives 1.5, while "1.000,5" turns into
            // "1.000.5" and fails.
            if (!decimal.TryParse(InputText?.Trim().Replace(',', '.'), NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var value))
            {
                ValidationMessage = _localizer.Translate("InvalidNumber");
                return false;
            }
            if (value < MinValue || value > MaxValue)
            {
                ValidationMessage = $"{_localizer.Translate("ValueMustBeBetween")} {MinValue} - {MaxValue}";
                return false;
            }
            // Only tests whether the value has more places than allowed. With 2 places, 1.234
            // rounds to 1.23, which differs, so it is rejected. "1.200" equals its rounded 1.20,
            // so it is accepted.
            if (decimal.Round(value, DecimalPlaces) != value)
            {
                ValidationMessage = $"{_localizer.Translate("MaxDecimalPlaces")} {DecimalPlaces}";
                return false;
            }
            ValidationMessage = null;
            Result = value;
            return true;
        }
    }
}
