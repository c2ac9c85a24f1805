using System.Globalization;

namespace Alvono.Base.Common.Enums
{
    /// <summary>
    /// Application-wide currency settings and the number/amount formatting the views and receipts use.
    /// </summary>
    public static class GlobalConstants
    {
        public static string CurrencyShortName { get; set; } = "EUR";

        public static string CurrencySymbol { get; set; } = "€";

        public static string FormatNumberString(this decimal value, int decimals, bool hideZeroDecimals)
        {
            var digits = new string(hideZeroDecimals ? '#' : '0', decimals);
            return value.ToString(decimals > 0 ? "#,##0." + digits : "#,##0", CultureInfo.CurrentCulture);
        }

        public static string FormatCurrencyString(this decimal value, int decimals = 2)
        {
            var amount = value.FormatNumberString(decimals, false);
            return string.IsNullOrEmpty(CurrencySymbol) ? amount : CurrencySymbol + " " + amount;
        }
    }
}
