/*
 * Reversibly scrambles a digit string without changing its length. Encoding runs two passes; each
 * keeps one digit as a mask, first the last digit and then the second-last. The key is multiplied
 * by the mask, with 0 counting as 11. That product's digits are repeated to cover the remaining
 * digits and added to them one by one, mod 10 without carry. Decode runs the passes in reverse
 * with subtraction. Example: Encode("12345", 4, 5) gives "52745", and Decode("52745", 4, 5)
 * returns "12345".
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantetec.Domain.Ticketing.BarcodeGenerating
{
    public class NumberScrambler
    {
        public static string Encode(string numString, int key1, int key2)
        {
            return Step2Encode(Step1Encode(numString, key1), key2);
        }

        public static string Decode(string numString, int key1, int key2)
        {
            // Step1Decode undoes Step2Encode and Step2Decode undoes Step1Encode, so key2 is used
            // first. Undoing the second pass restores the last digit, which the next step needs as
            // its mask.
            return Step2Decode(Step1Decode(numString, key2), key1);
        }

        private static string Step1Decode(string numString, int key)
        {
            var mask = long.Parse(numString[numString.Length - 2].ToString());
            var maskValue = GetMask(mask);
            var code = key * maskValue;
            var codeString = ConvertToStrToAdd(code.ToString(), numString.Length - 1);
            // The code string is one shorter than the input. Its first n-2 digits pair with the
            // digits before the mask and its last digit with the final digit, skipping the mask
            // position.
            var str1 = SubtractStrings(numString.Substring(0, numString.Length - 2), codeString.Substring(0, codeString.Length - 1));
            var str2 = SubtractStrings(numString.Substring(numString.Length - 1, 1), codeString.Substring(codeString.Length - 1, 1));
            return str1 + mask.ToString() + str2;
        }

        private static string Step2Decode(string numString, int key)
        {
            var mask = long.Parse(numString[numString.Length - 1].ToString());
            var maskValue = GetMask(mask);
            var code = key * maskValue;
            var codeString = ConvertToStrToAdd(code.ToString(), numString.Length - 1);
            return SubtractStrings(numString.Substring(0, numString.Length - 1), codeString) + mask.ToString();
        }

        private static string Step1Encode(string numString, int key1)
        {
            var mask = long.Parse(numString[numString.Length - 1].ToString());
            var maskValue = GetMask(mask);
            var code = key1 * maskValue;
            // Example: "12345" with key 4 gives mask 5, code 20 and code string "2020". Adding
            // that to "1234" gives "3254", and appending the mask makes "32545".
            var codeString = ConvertToStrToAdd(code.ToString(), numString.Length - 1);
            return AddStrings(numString.Substring(0, numString.Length - 1), codeString) + mask.ToString();
        }

        private static string Step2Encode(string numString, int key2)
        {
            var mask = long.Parse(numString[numString.Length - 2].ToString());
            var maskValue = GetMask(mask);
            var code = key2 * maskValue;
            var codeString = ConvertToStrToAdd(code.ToString(), numString.Length - 1);
            var str1 = AddStrings(numString.Substring(0, numString.Length - 2), codeString.Substring(0, codeString.Length - 1));
            var str2 = AddStrings(numString.Substring(numString.Length - 1, 1), codeString.Substring(codeString.Length - 1, 1));
            return str1 + mask.ToString() + str2;
        }

        private static long GetMask(long num)
        {
            // A zero mask would make the code 0 and leave the digits unchanged, so 11 is used
            // instead.
            if (num == 0L)
            {
                return 11L;
            }
            return num;
        }

        private static string AddStrings(string str1, string str2)
        {
            // The result has str1's length, so str2 must be at least as long.
            var ints1 = str1.Select(w => (int)(w - '0')).ToArray();
            var ints2 = str2.Select(w => (int)(w - '0')).ToArray();
            var numArray = new int[ints1.Length];

            for (var i = 0; i < ints1.Length; i++)
            {
                var num = ints1[i] + ints2[i];
                if (num >= 10) num = num - 10;
                numArray[i] = num;
            }

            var result = "";
            foreach (var i in numArray)
            {
                result += i.ToString();
            }
            return result;
        }

        private static string SubtractStrings(string str1, string str2)
        {
            var ints1 = str1.Select(w => (int)(w - '0')).ToArray();
            var ints2 = str2.Select(w => (int)(w - '0')).ToArray();
            var numArray = new int[ints1.Length];

            for (var i = 0; i < ints1.Length; i++)
            {
                var num = ints1[i];
                var num2 = ints2[i];
                // Borrows only within the digit, mirroring the dropped carry in AddStrings, so
                // subtracting undoes adding exactly.
                if (num < num2) num = num + 10;
                var num3 = num - num2;
                numArray[i] = num3;
            }
            var result = "";
            foreach (var i in numArray)
            {
                result += i.ToString();
            }
            return result;
        }

        private static string ConvertToStrToAdd(string combinedKeyAndMask, int length)
        {
            var list = new List<char>();
            var num = combinedKeyAndMask.Length;
            var num2 = num;
            // Fills the string from the right, cycling through the code's digits from its last
            // one. For example, "20" at length 5 gives "02020", and a code longer than the length
            // keeps only its last digits.
            for (var i = 0; i < length; i++)
            {
                list.Insert(0, combinedKeyAndMask[num2 - 1]);
                num2--;
                if (num2 <= 0)
                {
                    num2 = num;
                }
            }
            return new string(list.ToArray());
        }
    }
}
