/*
 * Hashes passwords with PBKDF2 over HMAC-SHA256 at 1000 iterations, using a fresh 32-byte salt and
 * producing a 64-byte key. It checks a candidate by re-deriving the key with the stored salt and
 * comparing the bytes. It also tests a password's shape against one of three length and character
 * rules chosen by policy.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.AspNetCore.Cryptography.KeyDerivation;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace GrapeCity.Enterprise.Identity.Services
{
    public static class PasswordHasher
    {
        /// <summary>
        /// <para>The hashed password string looks like:</para>
        /// <para>Base64(randomPrefix_16_Bytes) + '|' + Base64(derivedKey) + '|' + Base64(salt)</para>
        /// </summary>
        const int PreifxLength = 16;
        /// <summary>
        /// In the stored string the 16-byte prefix takes 24 Base64 characters, the 64-byte key 88
        /// and the 32-byte salt 44; Base64 never emits '|', so the split is unambiguous.
        /// </summary>
        const int SaltByteLength = 256 / 8;
        const int DrivedKeyLength = 512 / 8;
        const int IterationCount = 1000;

        const int PswdIndex = 1;
        const int SaltIndex = 2;
        const char Separator = '|';

        /// <summary>
        /// Needs a letter and a digit within 8 to 32 characters: abcdefg1 passes and abcdefgh
        /// fails; the dot does not match newlines.
        /// </summary>
        const string StrongPasswordCheckRegexp = @"^(?=.*[a-zA-Z])(?=.*\d).{8,32}$";
        const string NormalPasswordCheckRegexp = @"^.{6,32}$";
        const string WeakPasswordCheckRegexp = @"^.{1,32}$";

        private static byte[] GenerateRandomData(int length)
        {
            var rng = RandomNumberGenerator.Create();
            var bytes = new byte[length];
            rng.GetBytes(bytes);
            return bytes;
        }

        public static string HashPassword(string password)
        {
            var preifx = GenerateRandomData(PreifxLength);
            var salt = GenerateRandomData(SaltByteLength);
            var key = KeyDerivation.Pbkdf2(password, salt, KeyDerivationPrf.HMACSHA256, IterationCount, DrivedKeyLength);
            // The random prefix only varies the stored string; VerifyPassword reads pieces 1 and 2
            // and ignores it.
            return string.Join(Separator, Convert.ToBase64String(preifx), Convert.ToBase64String(key), Convert.ToBase64String(salt));
        }

        public static bool VerifyPassword(string password, string hashedPassword)
        {
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(hashedPassword))
            {
                return false;
            }

            // A value that is not in the three-part Base64 form throws from the indexing or
            // decoding here instead of returning false.
            var splits = hashedPassword.Split(Separator);
            var salt = Convert.FromBase64String(splits[SaltIndex]);
            var key_original = Convert.FromBase64String(splits[PswdIndex]);

            var key_new = KeyDerivation.Pbkdf2(password, salt, KeyDerivationPrf.HMACSHA256, IterationCount, DrivedKeyLength);
            return key_original.SequenceEqual(key_new);
        }

        public static bool IsValidPassword(string password, PasswordPolicy policy)
        {
            // Whitespace-only input is refused before any policy is consulted.
            if (string.IsNullOrWhiteSpace(password))
            {
                return false;
            }

            return policy switch
            {
                PasswordPolicy.WeakPasswordPolicy => Regex.IsMatch(password, WeakPasswordCheckRegexp),
                PasswordPolicy.NormalPasswordPolicy => Regex.IsMatch(password, NormalPasswordCheckRegexp),
                PasswordPolicy.StrongPasswordPolicy => Regex.IsMatch(password, StrongPasswordCheckRegexp),
                _ => false,
            };
        }
    }
}
