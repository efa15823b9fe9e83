/*
 * Encrypts a short text with a fresh random Rijndael key and IV and decrypts it back. Also checks
 * that an empty string is refused.
 */
using System;
using System.Security.Cryptography;
using Xunit;

namespace ValmeZo.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBackAndAnEmptyTextIsRefused()
        {
            using (var rijndael = Rijndael.Create())
            {
                byte[] cipherText = Crypto.Encrypt("73 de N0CALL", rijndael.Key, rijndael.IV);

                Assert.Equal("73 de N0CALL", Crypto.Decrypt(cipherText, rijndael.Key, rijndael.IV));
                // An empty string counts as missing input and throws ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => Crypto.Encrypt(string.Empty, rijndael.Key, rijndael.IV));
            }
        }
    }
}
