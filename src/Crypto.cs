/*
 * Symmetric string encryption with Rijndael: Encrypt turns text into cipher bytes, and Decrypt
 * reverses it when given the same key and IV. Both throw ArgumentNullException for null or empty
 * inputs, so empty text cannot be encrypted.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ValmeZo
{
	static class Crypto
	{
		/// Encrypts the plain text string.
		internal static byte[] Encrypt(string plainText, byte[] Key, byte[] IV)
		{
			if (plainText == null || plainText.Length <= 0) { throw new ArgumentNullException("plainText"); }
			if (Key == null || Key.Length <= 0) { throw new ArgumentNullException("Key"); }
			if (IV == null || IV.Length <= 0) { throw new ArgumentNullException("IV"); }
			byte[] encrypted;

			using (var rijAlg = Rijndael.Create())
			{
				rijAlg.Key = Key;
				rijAlg.IV = IV;
				var encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

				using (var msEncrypt = new MemoryStream())
				{
					using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (var swEncrypt = new StreamWriter(csEncrypt))
						{
							swEncrypt.Write(plainText);
						}
						// ToArray runs only after the StreamWriter is disposed, which flushes it
						// and closes the CryptoStream so the final padded block reaches msEncrypt.
						// Reading the array any earlier would miss that block.
						encrypted = msEncrypt.ToArray();
					}
				}
			}
			return encrypted;
		}

		internal static string Decrypt(byte[] cipherText, byte[] Key, byte[] IV)
		{
			if (cipherText == null || cipherText.Length <= 0) { throw new ArgumentNullException("cipherText"); }
			if (Key == null || Key.Length <= 0) { throw new ArgumentNullException("Key"); }
			if (IV == null || IV.Length <= 0) { throw new ArgumentNullException("IV"); }
			string plaintext = null;

			using (var rijAlg = Rijndael.Create())
			{
				rijAlg.Key = Key;
				rijAlg.IV = IV;
				var decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

				using (var msDecrypt = new MemoryStream(cipherText))
				{
					using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (var srDecrypt = new StreamReader(csDecrypt))
						{
							// The StreamReader decodes the decrypted bytes back into text, undoing
							// the encoding the StreamWriter applied in Encrypt.
							plaintext = srDecrypt.ReadToEnd();
						}
					}
				}
			}
			return plaintext;
		}
	}
}
