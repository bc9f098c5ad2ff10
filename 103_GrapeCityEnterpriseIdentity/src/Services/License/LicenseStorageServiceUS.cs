/*
 * Stores license records and trial-tracking records in the LicenseStorageModel table of the
 * database context, overriding hooks of a base storage service. License rows are keyed by a Base64
 * identity, either of the bare key or of the key joined with the machine or cluster name. Saving
 * moves a bare-key row to the machine-scoped form, while loading and deleting accept either form.
 * The trial starts from a first-run date that is written once, as two encrypted rows, on the first
 * trial query, and is read back and cross-checked on each later query. Writes that create or
 * change rows run under the shared _lockObj.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Services.License.Utilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    public class LicenseStorageServiceUS : LicenseStorageServiceBase
    {
        /// <summary>
        /// Row keys of the two first-run records. Each is also the password for encrypting that
        /// record's content, so changing either value makes existing rows unreadable. Both keys are
        /// excluded from license listing.
        /// </summary>
        protected const string FirstRunTimeKey1 = "vsdf22";
        protected const string FirstRunTimeKey2 = "vbefhhh";
        /// <summary>
        /// Trial length counted from the first-run date: a first run on day D gives an expiry of
        /// D+30, and IsDateExpired keeps the trial active through that whole day.
        /// </summary>
        private static readonly TimeSpan _trialPeriod = TimeSpan.FromDays(30);
        /// <summary>
        /// Largest allowed gap between a first-run record's stored creation time and the
        /// installation time decoded from its content.
        /// </summary>
        private static readonly TimeSpan _maxCreationContentDelta = TimeSpan.FromMinutes(5);

        public LicenseStorageServiceUS(ISDbContext dbContext, IConfiguration config)
            : base(dbContext, config)
        {
        }

        /// <summary>
        /// Returns the stored license rows, skipping the two first-run records, two further fixed
        /// keys and any key with the credential or CN prefix. ToArray materializes the filtered
        /// rows before ToLicenseInfoPack converts each one.
        /// </summary>
        public override List<LicenseInfoPack> LoadSavedLicenseItems()
        {
            return DbContext.LicenseStorageModel.Where(s => s.Key != FirstRunTimeKey1 && s.Key != FirstRunTimeKey2
            && s.Key != "hjrjrt6" && s.Key != "2fd2fr23d" && s.Key.StartsWith(CredentialKeyNamePrefix) == false && s.Key.StartsWith(CNKeyNamePrefix) == false).ToArray().Select(s =>
            {
                return ToLicenseInfoPack(s);
            }).ToList();
        }

        /// <summary>
        /// Bare-key identity: the key's UTF-8 bytes in Base64. SaveLicenseItem replaces a row
        /// stored under this form with the machine-scoped form.
        /// </summary>
        protected override string GetKeyIdentiy(string key)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
        }

        /// <summary>
        /// Identities are not transformed in this storage, so the stored value is returned as is.
        /// </summary>
        protected override string DecryptIdentity(string identity)
        {
            return identity;
        }

        /// <summary>
        /// Returns the stored contents and ignores the raw identity.
        /// </summary>
        protected override string IdentityResultSelect(string rawId, string encryptedContents)
        {
            return encryptedContents;
        }

        public override TrialModel GetTrialLicenseInfo()
        {
            var hasFirstRunDate = TryGetFirstRunDate(out var firstRunDate);
            // Without a readable first-run date the expiry is set 31 days in the past, so
            // isInTrial is false.
            var trialExpiredDate = firstRunDate != null ? firstRunDate.Value.Add(_trialPeriod) : DateTime.Today.AddDays(-31);
            var isInTrial = !LicenseValidator.IsDateExpired(trialExpiredDate);

            // During the trial, every platform item, module name and module sub-item is mapped to
            // -1; outside the trial the map is empty. Extended features are set whatever the trial
            // state.
            return new TrialModel
            {
                IsInTrial = isInTrial,
                ExpireDate = trialExpiredDate,
                LicensedPluginInfo = isInTrial ? Utils._platformItems.Concat(Utils._moduleItems.Keys).Concat(Utils._moduleItems.Values.SelectMany(s => s)).ToDictionary(s => s, v => -1) : new Dictionary<string, int>(),  
                ExtendedFeatures = GenerateTrialExtendedFeatures()
            };
        }

        /// <summary>
        /// Returns a flag set holding only CustomLanguagepackage, cast to int.
        /// </summary>
        private int GenerateTrialExtendedFeatures()
        {
            ExtendedFeature extendedFeature = ExtendedFeature.None;
            extendedFeature = extendedFeature | ExtendedFeature.CustomLanguagepackage; 
            return (int)extendedFeature;
        }

        /// <summary>
        /// Ensures the two first-run records exist, then decrypts both and accepts them only if
        /// each passes TryParseFirstRunDate. The result is the earlier of the two dates. A missing
        /// record or a failed check yields null and false.
        /// </summary>
        private bool TryGetFirstRunDate(out DateTime? firsteRunDate)
        {
            InitializeFirstRunDate();
            var item1 = DbContext.LicenseStorageModel.FirstOrDefault(s => s.Key == FirstRunTimeKey1);
            var item2 = DbContext.LicenseStorageModel.FirstOrDefault(s => s.Key == FirstRunTimeKey2);
            // If only one record exists, InitializeFirstRunDate does not recreate the other, so
            // this path keeps returning false and no trial applies.
            if (item1 == null || item2 == null)
            {
                firsteRunDate = null;
                return false;
            }

            // Decryption uses the record's own CreationDateStr as salt, matching the bytes
            // InitializeFirstRunDate used when it encrypted the record, so that string must never
            // be edited.
            var item0Content = Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(item1.Content), FirstRunTimeKey1, Encoding.UTF8.GetBytes(item1.CreationDateStr)));
            var item0CreationDate = GetDatetimeFromCreationDateStr(item1.CreationDateStr);
            DateTime? installationDate1;
            if (!TryParseFirstRunDate(item0Content, item0CreationDate.Value, out installationDate1))
            {
                firsteRunDate = null;
                return false;
            }

            var item1Content = Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(item2.Content), FirstRunTimeKey2, Encoding.UTF8.GetBytes(item2.CreationDateStr)));
            var item1CreationDate = GetDatetimeFromCreationDateStr(item2.CreationDateStr);
            var success = TryParseFirstRunDate(item1Content, item1CreationDate.Value, out var installationDate2);
            if (success)
            {
                // The earlier date wins, so a later date in just one record does not move the
                // trial start.
                firsteRunDate = (installationDate1 < installationDate2) ? installationDate1 : installationDate2;
            }
            else
            {
                firsteRunDate = null;
            }
            return success;
        }

        /// <summary>
        /// Accepts a decoded string only if it parses, lies 0 to 5 minutes before baseDateTime (the
        /// record's creation time) and is not in the future. Example: a creation time of 10:04 with
        /// an installation time of 10:00 gives a delta of 4 minutes and passes; 10:06 gives 6
        /// minutes and fails. Only the date part is returned.
        /// </summary>
        private static bool TryParseFirstRunDate(string dateStr, DateTime baseDateTime, out DateTime? parsedFirstRunDate)
        {
            parsedFirstRunDate = null;
            if (string.IsNullOrEmpty(dateStr))
            {
                return false;
            }

            var installationDate = DateTime.MinValue;
            // Any exception while parsing counts as an invalid record and is not passed on.
            try
            {
                InstallationDateHelper helper = new InstallationDateHelper();
                var date = helper.GetDateTimeFromStr(dateStr);
                if (date == null)
                {
                    return false;
                }

                installationDate = date.Value;
            }
            catch (Exception)
            {
                return false;
            }

            var delta = baseDateTime - installationDate;
            if (delta > _maxCreationContentDelta)
            {
                return false;
            }
            else if (delta < TimeSpan.Zero)
            {
                return false;
            }

            // An installation time later than the current local time is rejected.
            if (DateTime.Now < installationDate)
            {
                return false;
            }

            parsedFirstRunDate = installationDate.Date;
            return true;
        }

        /// <summary>
        /// Writes both first-run records once. A check outside the lock skips the common case, and
        /// the repeated check inside the lock stops two callers that raced past the first check
        /// from both inserting. The presence of either key counts as initialized.
        /// </summary>
        private void InitializeFirstRunDate()
        {
            if (DbContext.LicenseStorageModel.Where(s => s.Key == FirstRunTimeKey1 || s.Key == FirstRunTimeKey2).Any())
            {
                return;
            }
            lock (_lockObj)
            {
                if (DbContext.LicenseStorageModel.Where(s => s.Key == FirstRunTimeKey1 || s.Key == FirstRunTimeKey2).Any())
                {
                    return;
                }

                var helper = new InstallationDateHelper();
                // Each record gets its own installation string and creation string, and its
                // content is encrypted with that record's key and creation string as salt. One
                // SaveChanges saves both rows together.
                var message1 = helper.GetInstallationStr();
                var creationDateStr1 = GetCreationDateStr();
                var content1 = Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(message1), FirstRunTimeKey1, Encoding.UTF8.GetBytes(creationDateStr1)));
                DbContext.LicenseStorageModel.Add(new LicenseStorageModel
                {
                    Content = content1,
                    Key = FirstRunTimeKey1,
                    CreationDateStr = creationDateStr1
                });

                var message2 = helper.GetInstallationStr();
                var creationDateStr2 = GetCreationDateStr();
                var content2 = Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(message2), FirstRunTimeKey2, Encoding.UTF8.GetBytes(creationDateStr2)));
                DbContext.LicenseStorageModel.Add(new LicenseStorageModel
                {
                    Content = content2,
                    Key = FirstRunTimeKey2,
                    CreationDateStr = creationDateStr2
                });
                DbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Uses AES, with the key and then the IV drawn in sequence from PasswordDeriveBytes over
        /// the password and salt. Decrypt derives the same bytes the same way, so both calls need
        /// an identical key and salt. Closing the CryptoStream flushes the final padded block
        /// before ms.ToArray reads the output.
        /// </summary>
        private byte[] Encrypt(byte[] input, string key, byte[] salt)
        {
            var pwKey = new PasswordDeriveBytes(key, salt);
            var ms = new MemoryStream();
            var aes = new AesManaged();
            aes.Key = pwKey.GetBytes(aes.KeySize / 8);
            aes.IV = pwKey.GetBytes(aes.BlockSize / 8);

            var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(input, 0, input.Length);
            cs.Close();
            return ms.ToArray();
        }

        private byte[] Decrypt(byte[] input, string key, byte[] salt)
        {
            var pwKey = new PasswordDeriveBytes(key, salt);
            var ms = new MemoryStream();
            var aes = new AesManaged();
            aes.Key = pwKey.GetBytes(aes.KeySize / 8);
            aes.IV = pwKey.GetBytes(aes.BlockSize / 8);

            var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(input, 0, input.Length);
            cs.Close();
            return ms.ToArray();
        }

        public override bool Equals(Object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }

        #region FileLicense
        /// <summary>
        /// Stores content under the machine-scoped identity. If no such row exists, any bare-key
        /// row for the same key is removed and its CreationDateStr is carried over; otherwise a
        /// fresh creation string is used. An existing machine-scoped row only gets new content and
        /// keeps its creation string.
        /// </summary>
        public override void SaveLicenseItem(string key, string content)
        {
            lock (_lockObj)
            {
                var identity = GetKeyIdentiyWithMachineName(key);
                var storageModel = DbContext.LicenseStorageModel.FirstOrDefault(s => s.Key == identity);
                if (storageModel == null)
                {
                    string existingCreationDate = null;

                    var oldKeyIdentity = GetKeyIdentiy(key);
                    var oldStorageModel = DbContext.LicenseStorageModel.FirstOrDefault(s => s.Key == oldKeyIdentity);
                    if (oldStorageModel != null)
                    {
                        existingCreationDate = oldStorageModel.CreationDateStr;
                        DbContext.LicenseStorageModel.Remove(oldStorageModel);
                    }
                    DbContext.LicenseStorageModel.Add(new LicenseStorageModel
                    {
                        Key = identity,
                        Content = content,
                        CreationDateStr = string.IsNullOrEmpty(existingCreationDate) ? GetCreationDateStr() : existingCreationDate
                    });
                }
                else
                {
                    storageModel.Content = content;
                    DbContext.LicenseStorageModel.Update(storageModel);
                }
                DbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Removes both the machine-scoped row and the bare-key row for the key, and calls
        /// SaveChanges only when at least one of them was found.
        /// </summary>
        public override void DeleteLicenseItem(string key)
        {
            lock (_lockObj)
            {
                var identity = GetKeyIdentiyWithMachineName(key);
                var storageModel = DbContext.LicenseStorageModel.FirstOrDefault(s => s.Key == identity);
                if (storageModel != null)
                {
                    DbContext.LicenseStorageModel.Remove(storageModel);
                }

                var keyIdentity = GetKeyIdentiy(key);
                var keyStorageModel = DbContext.LicenseStorageModel.FirstOrDefault(s => s.Key == keyIdentity);
                if (keyStorageModel != null)
                {
                    DbContext.LicenseStorageModel.Remove(keyStorageModel);
                }
                if (keyStorageModel != null || storageModel != null)
                {
                    DbContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Machine-scoped identity: Base64 of the UTF-8 text "key;name", so the same key saved
        /// under a different machine or cluster name gets a separate row.
        /// </summary>
        private string GetKeyIdentiyWithMachineName(string key)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(key + ";" + GetMachineOrClusterName()));
        }

        /// <summary>
        /// Looks up the bare-key row first and falls back to the machine-scoped row. Returns null
        /// when neither exists.
        /// </summary>
        public override LicenseInfoPack LoadSavedLicenseItem(string key)
        {
            var keyIdentity = GetKeyIdentiy(key);
            var licenseItemStorageModel = DbContext.LicenseStorageModel.FirstOrDefault(s => s.Key == keyIdentity);
            if (licenseItemStorageModel == null)
            {
                var keyIdentiyWithMachineName = GetKeyIdentiyWithMachineName(key);
                licenseItemStorageModel = DbContext.LicenseStorageModel.FirstOrDefault(s => s.Key == keyIdentiyWithMachineName);
            }

            if (licenseItemStorageModel == null)
            {
                return null;
            }

            return ToLicenseInfoPack(licenseItemStorageModel);
        }
        #endregion
    }
}
