/*
 * Provides a Unix-epoch millisecond timestamp and a Base64 HMAC-SHA256 signature keyed by a UTF-8
 * secret.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public static class DingTalkSignature
    {
        /// <summary>
        /// GMT+0 time stamp
        /// </summary>
        public static long GetTimeStamp()
        {
            // Ticks are 100-nanosecond units, so dividing by 10000 gives whole milliseconds since
            // 1970-01-01. Only Ticks are compared, so the epoch's Unspecified kind does not change
            // the result.
            return (DateTime.UtcNow.Ticks - _dt1970.Ticks) / 10000;
        }

        public static string Sign(string data, string secret)
        {
            var secretBytes = _encoding.GetBytes(secret);
            var dataBytes = _encoding.GetBytes(data);
            using var sha = new HMACSHA256(secretBytes);
            // The hash is 32 bytes, which Base64 turns into a 44-character string. A null data or
            // secret makes GetBytes throw.
            var hash = sha.ComputeHash(dataBytes);
            return Convert.ToBase64String(hash);
        }

        private static readonly Encoding _encoding = Encoding.UTF8;
        private static readonly DateTime _dt1970 = new(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
    }
}
