using System;
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.Enterprise.Monitor.Common.Utils
{
    /// <summary>
    /// Decodes values written by EncryptionUtils.Encode.
    /// </summary>
    public static class DecryptionUtils
    {
        /// <summary>
        /// Returns an empty string for null, empty or any value that EncryptionUtils.Encode did not
        /// write (plain text from an older version), so callers can fall back to the stored value.
        /// </summary>
        public static string Decode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var data = new byte[value.Length];
            if (!Convert.TryFromBase64String(value, data, out var length)
                || length < EncryptionKey.NonceSize + EncryptionKey.TagSize)
            {
                return string.Empty;
            }

            var plain = new byte[length - EncryptionKey.NonceSize - EncryptionKey.TagSize];
            try
            {
                using (var aes = new AesGcm(EncryptionKey.Key, EncryptionKey.TagSize))
                {
                    aes.Decrypt(data.AsSpan(0, EncryptionKey.NonceSize),
                                data.AsSpan(EncryptionKey.NonceSize + EncryptionKey.TagSize, plain.Length),
                                data.AsSpan(EncryptionKey.NonceSize, EncryptionKey.TagSize),
                                plain);
                }
            }
            catch (CryptographicException)
            {
                return string.Empty;
            }

            return Encoding.UTF8.GetString(plain);
        }
    }
}
