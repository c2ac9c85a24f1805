/*
 * Derives two check digits from a digit string and tests a barcode against them. Get returns an
 * empty string if any character is not a digit. Otherwise the first check digit is a mod-10 sum,
 * weighted 1 and 3 alternately, over every character except the last. The second is a
 * position-weighted sum mod 10 over the input followed by the first check digit. IsValid
 * unscrambles the barcode body and compares Get's result with the barcode's last two characters.
 */
using System;

namespace Lantetec.Domain.Ticketing.BarcodeGenerating
{
    public class ChecksumProvider
    {
        public static string Get(string barcode)
        {
            for (var i = 0; i < barcode.Length; i++)
            {
                if (barcode[i] < '0' || barcode[i] > '9') return string.Empty;
            }

            var result = 0;
            for (var i = 0; i < barcode.Length - 1; i++)
            {
                int parse;
                try
                {
                    parse = int.Parse(barcode[i].ToString());
                }
                catch
                {
                    throw new ArgumentException("Invalid character encountered in specified code: " + barcode[i].ToString());
                }
                result += i % 2 == 0 ? parse : parse * 3;
            }
            // Example: a weighted sum of 27 gives 10 - 7 = 3; a sum of 30 gives 10, which the next
            // line folds to 0.
            var calc = 10 - (result % 10);
            calc = calc % 10;
            string checkDigits = calc.ToString();
            checkDigits += GetVariantModule10Digit(barcode + checkDigits);
            return checkDigits;
        }

        public static bool IsValid(string barcode)
        {
            // Rejects strings too short to hold the two-character prefix, the two check digits and
            // a body the unscrambler can read.
            if (barcode.Length < 7)
            {
                return false;
            }
            var codeCheckSum = barcode.Substring(barcode.Length - 2, 2);
            var providedCheckSum = ChecksumProvider.Get(NumberScrambler.Decode(barcode.Substring(2, barcode.Length - 4), 4, 5));
            return codeCheckSum == providedCheckSum;
        }

        private static string GetVariantModule10Digit(string code)
        {
            int sum = 0;
            char[] codeChars = code.ToCharArray();
            for (int i = 0; i < codeChars.Length; i++)
            {
                // Subtracting 48 turns a digit character into its value; the weights run 1, 2, 3
                // and so on by position.
                int digit = (int)codeChars[i] - 48;
                sum += (i + 1) * digit;
            }
            sum = sum % 10;
            return sum.ToString();
        }
    }
}
