using Alvono.Base.Common.Enums;

namespace Lantetec.Domain.Models
{
    /// <summary>
    /// A language the user can choose (IGlobalState.Languages): its display name and culture code.
    /// </summary>
    public class LanguageItem
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// An enum value with its translated text, for a picker (IGlobalState.SaleModes, Handednesses).
    /// </summary>
    public class EnumItem<T>
    {
        public EnumItem(T value, string text)
        {
            Value = value;
            Text = text;
        }

        public T Value { get; }
        public string Text { get; }

        public override string ToString() => Text;
    }

    /// <summary>
    /// The payment that is going on (IGlobalState.PaymentInfo): which payment type, how much, and whether the pin pad was started.
    /// </summary>
    public class PaymentInfo
    {
        public int PaymentTypeId { get; set; }
        public decimal? AmountToPay { get; set; }
        public EftProviderType? EftProviderType { get; set; }
        public bool WasEftInitiated { get; set; }
    }
}
