/*
 * Provides a fixed secret through a read-only property and builds random secrets from characters
 * drawn out of a 64-symbol alphabet.
 */
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace GrapeCity.Enterprise.Identity.Services
{
    public static class SecretGenerator
    {
        private static string _Chars = "abcdefghijklmnopqrstuvwxyz-0123456789_ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        private static string _ConstSecret = "CONST_SECRET_PLACEHOLDER";
        public static string ConstSecret
        {
            get { return _ConstSecret; }
        }

        public static string RandomSecret(int count = 32)
        {
            var res = "";
            for (int i = 0; i < count; i++)
            {
                // GetInt32 is uniform over indexes 0 to 63, so each character is equally likely; a
                // count of zero yields an empty string.
                int start = RandomNumberGenerator.GetInt32(_Chars.Length);
                res += _Chars[start].ToString();
            }
            return res;
        }
    }
}
