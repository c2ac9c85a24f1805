/*
 * Fixed, key-free scrambling between bytes and text. CreateString swaps the array halves and
 * rotates each byte right by its left neighbour's value mod 8. It then reads the bytes as ASCII
 * text, regroups the character pairs and interleaves the characters. CreateArray runs mirror steps
 * in the opposite order. Encryption uses CreateString to turn its key and salt bytes into password
 * text.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Lantetec.Domain.Utils
{
    public static class EncryptionExt
    {
        public static string CreateString(byte[] array)
        {
            if (array == null || array.Length < 1)
                throw new ArgumentException("Argument cannot be empty");
            if (array.Length % 2 != 0)
                throw new ArgumentException("Size of argument must be even.");

            byte[] swapArray = new byte[array.Length];
            for (int i = 0; i < array.Length; i++)
                swapArray[i + array.Length / 2 - i * 2 / array.Length * array.Length] = array[i];
            byte[] tmpArray = new byte[array.Length];
            swapArray.CopyTo(tmpArray, 0);

            // Running from the end lets each byte see its left neighbour before that neighbour is
            // rotated. Byte 0 is the exception: its neighbour is the last byte, which is rotated
            // first. A neighbour of 3 turns 0x01 into 0x20, and a multiple of 8 leaves the byte
            // unchanged.
            for (int i = array.Length - 1; i >= 0; i--)
                tmpArray[i] = (byte)(((tmpArray[i] >> tmpArray[(i + array.Length - 1) % array.Length] % 8) |
                    (tmpArray[i] << (8 - tmpArray[(i + array.Length - 1) % array.Length] % 8))));

            string tmpString = Encoding.ASCII.GetString(tmpArray, 0, tmpArray.Length);
            StringBuilder tmpStringBuilder = new StringBuilder();

            int counter;
            // The first pair of each four-character group fills from the front and the second pair
            // from the back inward, so 'ABCDEFGH' becomes 'ABEFGHCD'. An even length leaves either
            // no pair or one pair over, and the step below puts that pair in the middle.
            for (counter = 0; counter < tmpString.Length / 4; counter++)
            {
                tmpStringBuilder.Insert(counter * 2, tmpString.Substring(counter * 4, 2));
                tmpStringBuilder.Insert(tmpStringBuilder.Length - counter * 2, tmpString.Substring(counter * 4 + 2, 2));
            }
            if (tmpString.Length % 4 > 0)
                tmpStringBuilder.Insert(counter * 2, tmpString.Substring(counter * 4, 2));

            tmpString = tmpStringBuilder.ToString();
            char[] tmpChar = new char[tmpString.Length];

            // This takes the even-index characters first, then the odd ones once i/L reaches 1:
            // 'ABCD' becomes 'ACBD'.
            for (int i = 0; i < tmpString.Length * 2 - 1; i += 2)
                tmpChar[i / 2] = tmpString[(i / tmpChar.Length + i) % tmpChar.Length];
            string outText = new string(tmpChar);

            if (outText[outText.Length - 1] == '\0')
                outText = outText.Substring(0, outText.Length - 1);
            return outText;
        }

        public static byte[] CreateArray(string text)
        {
            if (text == null || text.Length < 1)
                throw new ArgumentException("Argument cannot be empty");
            if (text[text.Length - 1] == '\0')
                throw new ArgumentException("Last character of argument cannot be '\0'");

            // Odd-length text gets a NUL appended. That is why text already ending in NUL is
            // rejected, and why CreateString drops a trailing NUL.
            if (text.Length % 2 != 0)
                text += "\0";

            char[] tmpChar = new char[text.Length];

            for (int i = 0; i < text.Length; i++)
                tmpChar[i * 2 % text.Length + i * 2 / text.Length] = text[(i / tmpChar.Length + i) % tmpChar.Length];
            text = new string(tmpChar);

            StringBuilder tmpStringBuilder = new StringBuilder();
            int counter;
            for (counter = 0; counter < text.Length / 4; counter++)
            {
                tmpStringBuilder.Insert(counter * 4, text.Substring(counter * 2, 2));
                tmpStringBuilder.Insert(counter * 4 + 2, text.Substring(text.Length - counter * 2 - 2, 2));
            }
            if (text.Length % 4 > 0)
                tmpStringBuilder.Insert(counter * 4, text.Substring(counter * 2, 2));

            byte[] tmpArray = Encoding.ASCII.GetBytes(tmpStringBuilder.ToString());
            for (int i = 0; i < tmpArray.Length; i++)
                tmpArray[i] = (byte)((tmpArray[i] << tmpArray[(i + tmpArray.Length - 1) % tmpArray.Length] % 8) |
                    (tmpArray[i] >> (8 - tmpArray[(i + tmpArray.Length - 1) % tmpArray.Length] % 8)));

            byte[] outArray = new byte[tmpArray.Length];
            for (int i = 0; i < tmpArray.Length; i++)
                outArray[i + tmpArray.Length / 2 - i * 2 / tmpArray.Length * tmpArray.Length] = tmpArray[i];

            return outArray;
        }
    }


}
