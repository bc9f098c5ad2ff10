/*
 * Writes and deletes rows in the license storage table through the given database context, and
 * builds the hash-checked creation-date text stored with each new row. Callers pass a function
 * that turns a plain key into the stored key, so one upsert and one delete routine serve different
 * key schemes. Each change is committed at once with SaveChanges.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    internal static class LicenseStorageHelper
    {
        internal const string DateTimeISOFormatString = "o";

        /// <summary>
        /// Always inserts a new row stamped with the current UTC time; it does not check whether
        /// the key already exists.
        /// </summary>
        internal static void CreateAndSaveMachineOrClusterIdentity(ISDbContext _context, string content, string key)
        {
            var model = new LicenseStorageModel
            {
                Key = key,
                Content = content,
                CreationDateStr = GetCreationDateStr(DateTime.UtcNow)
            };
            _context.LicenseStorageModel.Add(model);
            _context.SaveChanges();
        }

        /// <summary>
        /// The result is Base64 of the 32-byte SHA-256 of the "o" text, followed by that text. A
        /// UTC value gives 28 characters ending in Z, so 60 bytes and 80 Base64 characters.
        /// GetDatetimeFromCreationDateStr reverses this.
        /// </summary>
        internal static string GetCreationDateStr(DateTime dateTime)
        {
            var dateString = dateTime.ToString(DateTimeISOFormatString);
            var bytes = Encoding.UTF8.GetBytes(dateString);

            var sha256 = new SHA256CryptoServiceProvider();
            var shaResult = sha256.ComputeHash(bytes);

            var contents = shaResult.Concat(bytes).ToArray();

            return Convert.ToBase64String(contents);
        }

        /// <summary>
        /// Upserts on the mapped key. dateTime is used only when inserting, so an update keeps the
        /// original creation date.
        /// </summary>
        internal static void SaveLicenseItem(ISDbContext context, string key, string content, DateTime dateTime, Func<string, string> funcGetKeyIdentiy)
        {
            var keyIdentity = funcGetKeyIdentiy.Invoke(key);
            var exist = context.LicenseStorageModel.FirstOrDefault(s => s.Key == keyIdentity);
            if (exist == null)
            {
                context.LicenseStorageModel.Add(new LicenseStorageModel
                {
                    Key = keyIdentity,
                    Content = content,
                    CreationDateStr = GetCreationDateStr(dateTime)
                });
            }
            else
            {
                exist.Content = content;
                context.LicenseStorageModel.Update(exist);
            }
            context.SaveChanges();
        }

        /// <summary>
        /// A missing key is a no-op and saves nothing.
        /// </summary>
        public static void DeleteLicenseItem(ISDbContext context, string key, Func<string, string> funcGetKeyIdentiy)
        {
            var keyIdentity = funcGetKeyIdentiy.Invoke(key);
            var exist = context.LicenseStorageModel.FirstOrDefault(s => s.Key == keyIdentity);
            if (exist != null)
            {
                context.LicenseStorageModel.Remove(exist);
                context.SaveChanges();
            }
        }
    }
}
