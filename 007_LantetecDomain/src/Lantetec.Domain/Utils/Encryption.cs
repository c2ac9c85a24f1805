/*
 * Static helpers for reversible string encryption, one-way hashes and plain Base64 conversion.
 * Encode and Decode pass the key bytes and a fixed salt through EncryptionExt.CreateString,
 * stretch them with Rfc2898DeriveBytes into a 32-byte key and 16-byte IV, and run Rijndael over
 * the UTF-16 bytes of the text, carried as Base64. Both sides must use the same key string. The
 * hash helpers return SHA1 or MD5 digests as hex or Base64, and the boarding-card variant adds a
 * fixed salt and can drop two characters.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace Lantetec.Domain.Utils
{
	public static class Encryption
	{

		// KEYS
		private static readonly byte[] defaultkey = new byte[] { 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11 };
		/// <summary>
		/// Both byte tables pass through EncryptionExt.CreateString before use, and it throws on
		/// empty or odd-length arrays, so any replacement must keep an even, non-zero length.
		/// </summary>
		private static readonly byte[] salt = new byte[] { 0x22, 0x22, 0x22, 0x22, 0x22, 0x22, 0x22, 0x22 };



		public static string Encode(string InputText) { return Encode(InputText, defaultkey); }



		public static string Encode(string InputText, string key)
		{
			if (string.IsNullOrEmpty(InputText))
			{
				throw new ApplicationException("Encryption.Decode() The value cannot be null or empty");
			}



			// CreateString throws on odd-length arrays and ASCII gives one byte per character, so
			// an odd key is padded with a space: a 5-character key becomes 6 bytes. Decode pads
			// the same way, so both sides derive the same key. A null key throws here.
			if (key.Length % 2 != 0) { key += " "; }


			return Encode(InputText, Encoding.ASCII.GetBytes(key));
		}
        private static string Encode(string InputText, byte[] key)
        {
			using (RijndaelManaged rijndaelCipher = new RijndaelManaged())
			{

				byte[] plainText = Encoding.Unicode.GetBytes(InputText);
				// Rfc2898DeriveBytes hands out one continuous byte stream: the first GetBytes call
				// yields the 32-byte key and the second the 16-byte IV. Decode must ask for the
				// same sizes in the same order to get the same pair.
				Rfc2898DeriveBytes secretKey = new Rfc2898DeriveBytes(EncryptionExt.CreateString(key), Encoding.ASCII.GetBytes(EncryptionExt.CreateString(salt)));

				using (ICryptoTransform encryptor = rijndaelCipher.CreateEncryptor(secretKey.GetBytes(32), secretKey.GetBytes(16)))
				{
					using (MemoryStream memoryStream = new MemoryStream())
					{
						using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
						{
							cryptoStream.Write(plainText, 0, plainText.Length);
							// FlushFinalBlock writes the padded final block into memoryStream;
							// without it ToArray would miss the tail of the ciphertext.
							cryptoStream.FlushFinalBlock();

							byte[] cipherBytes = memoryStream.ToArray();

							memoryStream.Close();
							cryptoStream.Close();

							return Convert.ToBase64String(cipherBytes);
						}
					}
				}
			}
		}

		

		public static string Decode(string InputText) { return Decode(InputText, defaultkey); }

		public static string Decode(string InputText, string key)
		{
			if (string.IsNullOrEmpty(InputText))
			{
				throw new ApplicationException("Encryption.Decode() The key cannot be null or empty");
			}

			if (key.Length % 2 != 0) { key += " "; }

			return Decode(InputText, Encoding.ASCII.GetBytes(key));
		}


        private static string Decode(string InputText, byte[] key)
        {
			if (string.IsNullOrEmpty(InputText)) { return InputText; }

			using (RijndaelManaged rijndaelCipher = new RijndaelManaged())
			{

				byte[] encryptedData = Convert.FromBase64String(InputText);
				Rfc2898DeriveBytes secretKey = new Rfc2898DeriveBytes(EncryptionExt.CreateString(key), Encoding.ASCII.GetBytes(EncryptionExt.CreateString(salt)));

				using (ICryptoTransform decryptor = rijndaelCipher.CreateDecryptor(secretKey.GetBytes(32), secretKey.GetBytes(16)))
				{
					using (MemoryStream memoryStream = new MemoryStream(encryptedData))
					{
						using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
						{
							// With padding the plaintext is never longer than the ciphertext, so
							// this buffer is large enough; only the first decryptedCount bytes
							// hold text.
							byte[] plainText = new byte[encryptedData.Length];
							int decryptedCount = cryptoStream.ReadAtLeast(plainText, plainText.Length, false); // since .NET 6 one Read may stop short of the end

							memoryStream.Close();
							cryptoStream.Close();

							return Encoding.Unicode.GetString(plainText, 0, decryptedCount);
						}
					}
				}
			}
		}

		#region Hashing
		/// <summary>
		/// convert a string to SHA1 hash (no salt)
		/// </summary>
		public static string HashString(string str)
		{
			using (var o = new SHA1CryptoServiceProvider())
			{
				string ret = string.Empty;
				// Each digest byte becomes two lowercase hex digits, so the 20-byte SHA1 result
				// gives 40 characters.
				foreach (byte b in o.ComputeHash(Encoding.UTF8.GetBytes(str)))
				{
					ret += String.Format("{0,2:x2}", b);
				}

				return ret;
			}
		}

		/// <summary>
		/// convert a string to SHA1 + base64 hash (no salt)
		/// </summary>
		public static string HashStringBase64(string str)
		{
			using (var o = new SHA1CryptoServiceProvider())
			{
				return Convert.ToBase64String(o.ComputeHash(Encoding.UTF8.GetBytes(str)), Base64FormattingOptions.None);
			}
		}
		/// <summary>
		/// converts string to SHA1, BASE64, truncate etc.
		/// used for hashing boarding cards and other 'small' codes
		/// </summary>
		public static string HashBoardingcard(string str)
		{
			return HashBoardingcard(str, true);
		}
		public static string HashBoardingcard(string str, bool UseKnife)
		{
			string Salt = "$TestSaltCanBeUpTo40Characters$"; // max 40 characters     
			int PositionOneRemove = 2; // position of first removed character (SHA1/BASE64 = 2)
			int PositionTwoRemove = 5; // position of second removed character (SHA1/BASE64 = 5 truncate text)
			using (var o = new SHA1CryptoServiceProvider())
			{
				string res = Convert.ToBase64String(o.ComputeHash(Encoding.UTF8.GetBytes(str + Salt)), Base64FormattingOptions.None);
				// The 28-character Base64 of the digest loses two characters. Index 2 goes first,
				// then index 4 of the shortened string, which was index 5 of the original. A
				// result starting 'ABCDEFG' becomes 'ABDEG', 26 characters in all.
				if (UseKnife)
				{
					res = res.Remove(PositionOneRemove, 1);
					res = res.Remove((PositionTwoRemove - 1), 1);
				}
				return res;
			}
		}

		public static string MD5Boardingcard(string str)
		{
			using (MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider())
			{
				byte[] hash = MD5.ComputeHash(Encoding.UTF8.GetBytes(str));
				StringBuilder s = new StringBuilder();
				for (int i = 0; i < hash.Length; i++)
					s.Append(hash[i].ToString("X2"));

				return s.ToString();
			}
		}
		#endregion

		#region base64

		public static string EncodeBASE64(string data)
		{
			return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(data));
		}
		public static string DecodeBASE64(string data)
		{
			try
			{
				var base64EncodedBytes = System.Convert.FromBase64String(data);
				return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
			}
			catch
			{
				// Null input, bad Base64 or any other failure returns an empty string, which
				// callers cannot tell apart from empty data.
				return string.Empty;
			}
		}
		#endregion
	}
}
