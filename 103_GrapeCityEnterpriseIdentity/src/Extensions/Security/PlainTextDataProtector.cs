using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.DataProtection;

namespace GrapeCity.Enterprise.Identity.Extensions.Security
{
    /// <summary>
    /// Protects data with AES under a key given in settings ("Cookie:DataProtectionKey", 16 characters),
    /// so every host configured with the same key can read the shared cookie; no key ring is used.
    /// </summary>
    public class PlainTextDataProtector : IDataProtector
    {
        private readonly byte[] _key;

        public PlainTextDataProtector(string key)
        {
            _key = Encoding.UTF8.GetBytes(key);
        }

        public IDataProtector CreateProtector(string purpose) => this;

        public byte[] Protect(byte[] plaintext)
        {
            using var aes = Aes.Create();
            aes.Key = _key;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(plaintext, aes.IV);
            var result = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
            return result;
        }

        public byte[] Unprotect(byte[] protectedData)
        {
            using var aes = Aes.Create();
            aes.Key = _key;
            var iv = protectedData.AsSpan(0, aes.BlockSize / 8).ToArray();
            return aes.DecryptCbc(protectedData.AsSpan(iv.Length), iv);
        }
    }

    /// <summary>
    /// Hands out <see cref="PlainTextDataProtector"/> under the one configured key for every purpose.
    /// </summary>
    public class PlainTextDataProtectionProvider : IDataProtectionProvider
    {
        private readonly string _key;

        public PlainTextDataProtectionProvider(string key)
        {
            _key = key;
        }

        public IDataProtector CreateProtector(string purpose) => new PlainTextDataProtector(_key);
    }

    /// <summary>
    /// Writes authentication tickets in the framework's own ticket format.
    /// </summary>
    public class AuthenticationTicketSerializer : IDataSerializer<AuthenticationTicket>
    {
        public byte[] Serialize(AuthenticationTicket model) => TicketSerializer.Default.Serialize(model);

        public AuthenticationTicket Deserialize(byte[] data) => TicketSerializer.Default.Deserialize(data);
    }
}
