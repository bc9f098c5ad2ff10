using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.Enterprise.Monitor.Common.Utils
{
    /// <summary>
    /// Shared AES-GCM layout of an encoded connection string: base64 of nonce, tag, cipher text.
    /// The key is fixed in this library, because the installer, the monitor and the command-line
    /// tool encode and decode the same values without exchanging any key.
    /// </summary>
    internal static class EncryptionKey
    {
        internal const int NonceSize = 12;

        internal const int TagSize = 16;

        internal static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Monitor.Common.ConnectionString"));
    }
}
