/*
 * Extension methods for converting amounts with an exchange rate. FromCurrency multiplies by the
 * rate and rounds to two decimals. ToCurrency divides by the rate and can round to a multiple of
 * roundUnit.
 */
using System;

namespace Alvono.SaleEngine.Services
{
    public static class CurrencyService
    {
        public static decimal FromCurrency(this decimal amount, decimal rate)
        {
            return Math.Round(amount * rate, 2);
        }

        public static decimal ToCurrency(this decimal amount, decimal rate, decimal? roundUnit = null)
        {
            // A zero rate returns 0 instead of dividing by zero.
            if (rate == 0) return 0;

            var foreignAmount = amount / rate;
            if (!roundUnit.HasValue) return foreignAmount;

            // A zero unit is treated as 0.01.
            if (roundUnit == 0) roundUnit = 0.01M;

            var r = foreignAmount % roundUnit.Value;
            if (r == 0)
                return foreignAmount;

            foreignAmount = Math.Abs(Math.Round(foreignAmount, 2));
            foreignAmount -= Math.Abs(Math.Round(r, 2));
            var halfRestAbs = Math.Abs(Convert.ToDecimal(r));
            var halfRoundUnit = Convert.ToDecimal(roundUnit);
            halfRoundUnit /= 2;
            // Example with rate 1 and unit 0.05: for 10.38 the rest is 0.03, so 10.35 is reached,
            // and 0.03 >= 0.025 gives 10.40; for 10.37 the rest 0.02 stays below half, giving
            // 10.35.
            if (halfRestAbs >= halfRoundUnit)
            {
                foreignAmount += roundUnit.Value;
            }
            // Rounding works on the absolute value, then the sign of the input is restored.
            if (amount < 0) foreignAmount = -foreignAmount;

            return foreignAmount;
        }
    }
}
