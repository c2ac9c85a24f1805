/*
 * Extracts a content amount and unit from bracketed text and stores them on a sale line.
 * ParseContent splits each bracket group into its number characters and its letters. It hands the
 * number to ParseToDecimal, which normalises separators through PrepareDecimalString and parses
 * it. A group with no letters or no digits, or whose number is zero or unparseable, leaves the
 * line untouched. A later valid group overwrites an earlier one.
 */
using Alvono.SaleModel;
using System;
using System.Text.RegularExpressions;

namespace Alvono.SaleEngine.Services
{
    public static class SaleLineContentService
    {
        /// <summary>
        /// The lazy match makes "[a][b]" give two groups rather than one group spanning both.
        /// </summary>
        static Regex BracketMatch = new Regex(@"\[(.*?)\]");

        /// <summary>
        /// Null input is treated as empty, giving no matches. Example: "[0,75 l]" collects "0.75"
        /// and "l", so Content becomes 0.75 and ContentType "L".
        /// </summary>
        public static void ParseContent(string contentInfo, SaleLine saleLine)
        {
            var bracketMatch = BracketMatch.Matches(contentInfo ?? string.Empty);
            foreach (var match in bracketMatch)
            {
                var matchString = string.Empty;
                var matchString2 = string.Empty;
                var content = string.Empty;
                var contentType = string.Empty;
                decimal amount;

                var tmp = match.ToString();
                for (int i = 0; i < tmp.Length; i++)
                {
                    var c = tmp[i];
                    // The brackets and spaces are neither digits nor letters, so they are dropped
                    // here; commas are turned into dots as they are collected.
                    if (char.IsDigit(c) || c == '.' || c == ',')
                    {
                        if (c == ',')
                        {
                            matchString += ".";
                        }
                        else
                        {
                            matchString += c.ToString();
                        }
                    }
                    else if (char.IsLetter(c))
                    {
                        matchString2 += c.ToString();
                    }
                }

                if (!String.IsNullOrEmpty(matchString) && !string.IsNullOrEmpty(matchString2))
                {
                    content = matchString;
                    contentType = matchString2.ToUpper();

                    amount = ParseToDecimal(content);
                    // Zero is also the failure value from ParseToDecimal, so "[0 L]" and
                    // unparseable numbers are both ignored.
                    if (amount != Decimal.Zero)
                    {
                        saleLine.Content = amount;
                        saleLine.ContentType = contentType;
                    }
                }
            }
        }

        /// <summary>
        /// Returns zero instead of throwing when the normalised string is not a valid decimal, for
        /// example "1.2.3", which keeps both dots.
        /// </summary>
        private static decimal ParseToDecimal(string Amount)
        {
            decimal amount;
            System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();

            Amount = PrepareDecimalString(Amount);
            nfi.CurrencyDecimalSeparator = ".";

            try
            {
                amount = Decimal.Parse(Amount, nfi);
            }
            catch (Exception)
            {
                amount = Decimal.Zero;
            }
            return amount;
        }

        /// <summary>
        /// Resolves mixed separators by the rightmost non-digit character. If it is a dot, commas
        /// are treated as thousands separators and removed. If it is a comma, dots are removed and
        /// the comma becomes the decimal point, so "1.234,5" becomes "1234.5". Index 0 is never
        /// examined, and the scan stops at the first non-digit it finds.
        /// </summary>
        private static string PrepareDecimalString(string Amount)
        {
            bool isComma = (Amount.IndexOf(',') == -1) ? false : true;
            bool isDot = (Amount.IndexOf('.') == -1) ? false : true;
            Amount = Amount.Trim();
            for (int i = (Amount.Length - 1); i > 0; i--)
            {
                var c = Amount[i];
                if (!char.IsDigit(c))
                {
                    if (c != '.' && c != ',')
                    {
                        Amount = Amount.Replace(',', '.');
                    }
                    else
                    {
                        if (c == '.')
                        {
                            if (isComma)
                            {
                                Amount = Amount.Replace(",", string.Empty);
                            }
                        }
                        else
                        {
                            if (isDot)
                            {
                                Amount = Amount.Replace(".", string.Empty);
                            }
                            Amount = Amount.Replace(",", ".");
                        }
                    }
                    break;
                }
            }
            return Amount;
        }
    }
}
