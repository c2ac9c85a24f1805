using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Lantetec.Domain.Utils
{
    public static class BarcodeEncryption
    {
        static readonly byte[] defaultkey = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22 }; //Global key (placeholder)
        static readonly byte[] salt = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }; //placeholder

        public static string EncryptForLog(string Barcode)
        {
            // Null, empty and values under 16 characters are returned as they are, so short
            // barcodes appear unencrypted in logs and Encode never sees an empty value from here.
            if (string.IsNullOrEmpty(Barcode) || Barcode.Length < 16)
            {
                return Barcode;
            }

            return Encode(Barcode);
        }

        public static string Encode(string InputText)
        {
            return Encode(InputText, defaultkey);
        }

        public static string Encode(string InputText, string key)
        {
            if (string.IsNullOrEmpty(InputText))
                throw new ApplicationException("Encryption.Decode() The value cannot be null or empty");

            // CreateString rejects odd-length input, so an odd key gets one trailing space.
            if (key.Length % 2 != 0) key = key + " "; //Must have even key length for CreateString

            return Encode(InputText, ASCIIEncoding.ASCII.GetBytes(key));
        }

        static string Encode(string InputText, byte[] key)
        {
            using (RijndaelManaged RijndaelCipher = new RijndaelManaged())
            {
                // Plaintext is UTF-16, two bytes per character, so decrypted bytes must be read
                // back as Unicode.
                byte[] PlainText = System.Text.Encoding.Unicode.GetBytes(InputText);
                // Fixed password and salt make the derived key and IV identical on every call, so
                // the same input always gives the same Base64 output.
                Rfc2898DeriveBytes SecretKey = new Rfc2898DeriveBytes(CreateString(key), Encoding.ASCII.GetBytes(CreateString(salt)));

                // The key is the first 32 derived bytes and the IV the next 16; swapping the two
                // calls changes every result.
                using (ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16)))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(PlainText, 0, PlainText.Length);
                            // Writes the padded final block; without it ToArray misses the last
                            // block.
                            cryptoStream.FlushFinalBlock();
                            byte[] CipherBytes = memoryStream.ToArray();
                            memoryStream.Close();
                            cryptoStream.Close();
                            string EncryptedData = Convert.ToBase64String(CipherBytes);
                            return EncryptedData;
                        }
                    }
                }
            }
        }

        #region CreateString
        /// <summary>
        /// Scrambles the bytes of an array into a string.
        /// </summary>
        /// <param name="array">the byte[] to be converted</param>
        /// <returns>a string created from the byte[]</returns>
        public static string CreateString(byte[] array)
        {
            if (array == null || array.Length < 1)
                throw new ArgumentException("Argument cannot be empty");

            if (array.Length % 2 != 0)
                throw new ArgumentException("Size of argument must be even.");

            int index;

            // swap the first and the second half of the array
            byte[] bytes = new byte[array.Length];

            for (index = 0; index < array.Length; index++)
            {
                // Swaps the halves: with length 4, positions 0,1,2,3 move to 2,3,0,1.
                bytes[index + array.Length / 2 - index * 2 / array.Length * array.Length] = array[index];
            }

            //rotate each of the bytes by a number of bits based
            //on the value of the preceding byte
            //add array.Length to index to prevent the left (negative) part
            //of the next calculation from being truncated
            byte[] newBytes = new byte[array.Length];
            bytes.CopyTo(newBytes, 0);
            // Runs backwards so each byte rotates by its predecessor's unrotated value, except
            // byte 0, which uses the already rotated last byte. A shift of 0 leaves the byte
            // unchanged.
            for (int i = array.Length - 1; i >= 0; i--)
            {
                newBytes[i] = (byte)(
                    (newBytes[i] >> (newBytes[(i + array.Length - 1) % array.Length] % 8))
                    | (newBytes[i] << (8 - (newBytes[(i + array.Length - 1) % array.Length] % 8)))
                );
            }

            //move pairs of characters of each group of four to the front and the back
            string chars = ASCIIEncoding.ASCII.GetString(newBytes, 0, newBytes.Length);

            StringBuilder s = new StringBuilder();

            // For "ABCDEFGH" this builds "ABEFGHCD"; a leftover tail of under four characters goes
            // into the middle.
            for (index = 0; index < chars.Length / 4; index++)
            {
                s.Insert(index * 2, chars.Substring(index * 4, 2));
                s.Insert(s.Length - (index * 2), chars.Substring(index * 4 + 2, 2));
            }
            if (chars.Length % 4 > 0)
            {
                s.Insert(index * 2, chars.Substring(index * 4));
            }

            chars = s.ToString();


            char[] charArray = new char[chars.Length];
            // Reads even positions, then odd: with length 8, the order is 0,2,4,6,1,3,5,7.
            for (index = 0; index < (chars.Length * 2) - 1; index += 2)
            {
                charArray[index / 2] = chars[(index / charArray.Length + index) % charArray.Length];
            }

            string rtn = new string(charArray);

            // if last char is null, get rid of it.
            if (rtn[rtn.Length - 1] == 0)
            {
                rtn = rtn.Substring(0, rtn.Length - 1);
            }

            return rtn;
        }
        #endregion
    }
}
