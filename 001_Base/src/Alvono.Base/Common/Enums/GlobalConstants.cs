using System;
using System.Globalization;

namespace Alvono.Base.Common.Enums
{
    /// <summary>
    /// Application-wide currency settings and the number, amount and time formatting the views and receipts use.
    /// </summary>
    public static class GlobalConstants
    {
        public static string CurrencyShortName { get; set; } = "EUR";

        public static string CurrencySymbol { get; set; } = "€";

        /// <summary>The banknotes of the currency, comma separated (cash count).</summary>
        public static string CurrencyNotes { get; set; } = string.Empty;

        public static string TimeFormat { get; set; } = "HH:mm";

        public static string FormatNumberString(this decimal value, int decimals = 2, bool hideZeroDecimals = false)
        {
            var digits = new string(hideZeroDecimals ? '#' : '0', decimals);
            return value.ToString(decimals > 0 ? "#,##0." + digits : "#,##0", CultureInfo.CurrentCulture);
        }

        public static string FormatCurrencyString(this decimal value, int decimals = 2)
        {
            var amount = value.FormatNumberString(decimals, false);
            return string.IsNullOrEmpty(CurrencySymbol) ? amount : CurrencySymbol + " " + amount;
        }

        public static string FormatTime(DateTime value) => value.ToString(TimeFormat, CultureInfo.CurrentCulture);

        public static string FormatDateTime(DateTime value) => value.ToString("dd-MM-yyyy", CultureInfo.CurrentCulture) + " " + FormatTime(value);

        /// <summary>The time, preceded by the given word for today or tomorrow, else by the date.</summary>
        public static string FormatTimeEx(DateTime value, string today, string tomorrow, string dateFormat, string timeFormat)
        {
            var day = value.Date == DateTime.Today ? today
                : value.Date == DateTime.Today.AddDays(1) ? tomorrow
                : value.ToString(dateFormat, CultureInfo.CurrentCulture);
            return day + " " + value.ToString(timeFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>Reads an amount typed with either a comma or a point as decimal separator; null when it is no number.</summary>
        public static decimal? ParseDecimal(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var normalized = text.Trim().Replace(',', '.');
            return decimal.TryParse(normalized, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : (decimal?)null;
        }
    }
}
