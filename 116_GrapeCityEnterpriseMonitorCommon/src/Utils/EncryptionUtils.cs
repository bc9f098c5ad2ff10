using System;
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.Enterprise.Monitor.Common.Utils
{
    /// <summary>
    /// Encodes connection strings and passwords before they are written to Cyravex.conf.
    /// </summary>
    public static class EncryptionUtils
    {
        /// <summary>
        /// Each call uses a fresh nonce, so encoding the same text twice gives different results;
        /// DecryptionUtils.Decode gives back the text. A null input throws ArgumentNullException.
        /// </summary>
        public static string Encode(string value)
        {
            var plain = Encoding.UTF8.GetBytes(value);
            var data = new byte[EncryptionKey.NonceSize + EncryptionKey.TagSize + plain.Length];
            var nonce = data.AsSpan(0, EncryptionKey.NonceSize);
            RandomNumberGenerator.Fill(nonce);

            using (var aes = new AesGcm(EncryptionKey.Key, EncryptionKey.TagSize))
            {
                aes.Encrypt(nonce, plain,
                            data.AsSpan(EncryptionKey.NonceSize + EncryptionKey.TagSize),
                            data.AsSpan(EncryptionKey.NonceSize, EncryptionKey.TagSize));
            }

            return Convert.ToBase64String(data);
        }
    }
}
