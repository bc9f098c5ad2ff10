/*
 * Keeps a process-wide machine identity and machine-or-cluster name, and stores license items and
 * credentials with their creation dates in the license table. Both names are cached in static
 * fields behind a double-checked lock. On first use, the encoded row is read, or a random GUID is
 * stored encoded and IdentityResultSelect picks what to return. Subclasses decide how plain keys
 * map to stored keys, which items are listed and whether trials exist. Writes and identity
 * creation serialize on the one static _lockObj.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    public class SimplifiedLicenseInfo
    {
        public string Key { get; set; }

        public bool IsTrial { get; set; }

        public PureLicenseStatus LicenseStatus { get; set; }

        public DateTime? ExpireDate { get; set; }
    }

    public class LicenseItem
    {
        public string Type { get; set; }

        public int? Option { get; set; }
    }

    public class LicenseItemInfo
    {
        public LicenseItem[] LicenseItems { get; set; } = null;
        public DateTime? ExpireDate { get; set; } = null;
        public bool IsInTrial { get; set; } = false;
        public int? NodeCount { get; set; } = null;
        public DateTime? AlertDate { get; set; } = null;
        public int? CheckMajorVersion { get; set; } = null;
        public int ExtendedFeatures { get; set; } = 0;
    }

    public abstract class LicenseStorageServiceBase : ILicenseStorageService
    {
        protected readonly IConfiguration _config;

        private readonly ISDbContext _context;

        protected const string CredentialKeyNamePrefix = "27793231d44ed465192dad85131210b1";

        protected const string CNKeyNamePrefix = "#CN";

        /// <summary>
        /// These are static, so the cached values are shared by every instance and subclass in the
        /// process and resolved only once.
        /// </summary>
        private static string _machineIdentity;
        private static string _machineOrClusterIdentity;

        protected ISDbContext DbContext => _context;

        protected LicenseStorageServiceBase(ISDbContext dbContext, IConfiguration config)
        {
            _context = dbContext;
            _config = config;
        }


        /// <summary>
        /// The unlocked test skips locking once a value is cached. The second test, under the lock,
        /// stops two threads that both saw an empty field from each resolving it. An empty result
        /// is never treated as cached.
        /// </summary>
        public string GetMachineIdentity()
        {
            if (string.IsNullOrEmpty(_machineIdentity))
            {
                lock (_lockObj)
                {
                    if (string.IsNullOrEmpty(_machineIdentity))
                    {
                        _machineIdentity = GetMachineIdentityInternal();
                    }
                }
            }
            return _machineIdentity;
        }

        public string GetMachineOrClusterName()
        {
            if (string.IsNullOrEmpty(_machineOrClusterIdentity))
            {
                lock (_lockObj)
                {
                    if (string.IsNullOrEmpty(_machineOrClusterIdentity))
                    {
                        _machineOrClusterIdentity = GetMachineOrClusterNameInternal();
                    }
                }
            }
            return _machineOrClusterIdentity;
        }

        /// <summary>
        /// Reads the stored row first without locking. Only when it is absent does it lock and look
        /// again before creating one, so concurrent first callers in this process add a single row.
        /// The lock is re-entrant, so taking it again inside GetMachineIdentity's lock does not
        /// block.
        /// </summary>
        private string GetMachineIdentityInternal()
        {
            var entity = _context.LicenseStorageModel.FirstOrDefault(s => s.Key == IdentityKeys.MachineIdentityKey);
            if (entity != null)
            {
                return DecryptIdentity(entity.Content);
            }

            lock (_lockObj)
            {
                entity = _context.LicenseStorageModel.FirstOrDefault(s => s.Key == IdentityKeys.MachineIdentityKey);
                if (entity != null)
                {
                    return DecryptIdentity(entity.Content);
                }
                else
                {
                    return CreateAndSaveMachineIdentity();
                }
            }
        }

        private string GetMachineOrClusterNameInternal()
        {
            // A missing or unparsable EnableMultipleServers setting counts as false. When it is
            // true, the name is a random value kept in the database, so servers sharing that
            // database report the same name.
            if (bool.TryParse(_config["EnableMultipleServers"], out bool enableMulti) && enableMulti)
            {
                var entity = _context.LicenseStorageModel.FirstOrDefault(s => s.Key == IdentityKeys.MachineOrClusterNameKey);
                if (entity != null)
                {
                    return DecryptIdentity(entity.Content);
                }

                lock (_lockObj)
                {
                    entity = _context.LicenseStorageModel.FirstOrDefault(s => s.Key == IdentityKeys.MachineOrClusterNameKey);
                    if (entity != null)
                    {
                        return DecryptIdentity(entity.Content);
                    }
                    else
                    {
                        return CreateAndSaveMachineOrClusterName();
                    }
                }
            }
            else
            {
                // Single-server mode stores nothing. WEBSITE_HOSTNAME from configuration is used
                // when non-empty, otherwise the OS machine name.
                var webSiteHostName = _config["WEBSITE_HOSTNAME"];
                if (string.IsNullOrEmpty(webSiteHostName))
                {
                    return Environment.MachineName;
                }
                else
                {
                    return webSiteHostName;
                }
            }
        }

        /// <summary>
        /// This is the inverse of EncryptIdentity: reverse the text, Base64-decode it, read it as
        /// UTF-8, then reverse again. Text that is not Base64 throws FormatException.
        /// </summary>
        protected virtual string DecryptIdentity(string identity)
        {
            return new string(Encoding.UTF8.GetString(Convert.FromBase64String(new string(identity.Reverse().ToArray()))).Reverse().ToArray());
        }

        /// <summary>
        /// Reverses the text, Base64-encodes its UTF-8 bytes, then reverses the Base64. For
        /// example, "ab" becomes "ba", then "YmE=", then "=EmY".
        /// </summary>
        protected virtual string EncryptIdentity(string identity)
        {
            return new string((Convert.ToBase64String(Encoding.UTF8.GetBytes(identity.Reverse().ToArray()))).Reverse().ToArray());
        }

        /// <summary>
        /// Called only under _lockObj, after a second lookup found no row. The stored value is the
        /// encoded GUID, while the returned one is whichever of the two IdentityResultSelect picks.
        /// </summary>
        private string CreateAndSaveMachineIdentity()
        {
            var rawId = Guid.NewGuid().ToString("N");
            var encryptedId = EncryptIdentity(rawId);

            LicenseStorageHelper.CreateAndSaveMachineOrClusterIdentity(_context, encryptedId, IdentityKeys.MachineIdentityKey);
            return IdentityResultSelect(rawId, encryptedId);
        }

        private string CreateAndSaveMachineOrClusterName()
        {
            var rawName = Guid.NewGuid().ToString("N");
            var encryptedName = EncryptIdentity(rawName);

            LicenseStorageHelper.CreateAndSaveMachineOrClusterIdentity(_context, encryptedName, IdentityKeys.MachineOrClusterNameKey);
            return IdentityResultSelect(rawName, encryptedName);
        }

        /// <summary>
        /// Returns null instead of throwing when the text is not Base64, when the leading 32 bytes
        /// do not match SHA-256 of the rest, or when the rest is not exact "o"-format text. Input
        /// shorter than 32 bytes fails the hash check. A null argument throws on Length.
        /// </summary>
        protected DateTime? GetDatetimeFromCreationDateStr(string dateStr)
        {
            // Decoded Base64 is about three quarters of the text length, so a buffer of Length
            // bytes always suffices.
            var rawContentBytes = new Span<byte>(new byte[dateStr.Length]);

            var success = Convert.TryFromBase64String(dateStr, rawContentBytes, out var bytesWritten);
            if (!success)
            {
                return null;
            }
            rawContentBytes = rawContentBytes.Slice(0, bytesWritten);
            var bytes = rawContentBytes.Slice(0, bytesWritten).ToArray();
            var shaResult = bytes.Take(32).ToArray();
            var encodedInput = bytes.Skip(32).ToArray();

            var sha256 = new SHA256CryptoServiceProvider();
            var shaCompute = sha256.ComputeHash(encodedInput);

            var check = new ReadOnlySpan<byte>(shaCompute).SequenceEqual(shaResult);
            if (!check)
            {
                return null;
            }

            var raw = Encoding.UTF8.GetString(encodedInput);

            var parseSuccess = DateTime.TryParseExact(raw, LicenseStorageHelper.DateTimeISOFormatString, null, System.Globalization.DateTimeStyles.None, out DateTime rawDate);
            if (!parseSuccess)
            {
                return null;
            }

            return rawDate;
        }

        public virtual void SaveLicenseItem(string key, string content)
        {
            lock (_lockObj)
            {
                LicenseStorageHelper.SaveLicenseItem(_context, key, content, DateTime.UtcNow, GetKeyIdentiy);
            }
        }

        public virtual void DeleteLicenseItem(string key)
        {
            lock (_lockObj)
            {
                LicenseStorageHelper.DeleteLicenseItem(_context, key, GetKeyIdentiy);
            }
        }

        /// <summary>
        /// This read is unlocked. It returns null when no row has the mapped key, and a pack with a
        /// null InstallationDate when the stored date fails verification.
        /// </summary>
        public virtual LicenseInfoPack LoadSavedLicenseItem(string key)
        {
            var keyIdentity = GetKeyIdentiy(key);
            var s = _context.LicenseStorageModel.FirstOrDefault(s => s.Key == keyIdentity);
            if (s == null)
            {
                return null;
            }
            return ToLicenseInfoPack(s);
        }

        public abstract List<LicenseInfoPack> LoadSavedLicenseItems();

        protected LicenseInfoPack ToLicenseInfoPack(LicenseStorageModel s)
        {
            return new LicenseInfoPack
            {
                Content = s.Content,
                InstallationDate = GetDatetimeFromCreationDateStr(s.CreationDateStr)
            };
        }

        protected string GetCreationDateStr()
        {
            return LicenseStorageHelper.GetCreationDateStr(DateTime.UtcNow);
        }

        /// <summary>
        /// One lock is shared by all instances and subclasses. It guards identity creation and
        /// every write in this class.
        /// </summary>
        protected static object _lockObj = new object();

        /// <summary>
        /// Each call adds a new row under the prefix plus a fresh GUID, so earlier credentials stay
        /// stored. True is returned whenever SaveChanges does not throw.
        /// </summary>
        public bool TryUpdateCredential(string credential)
        {
            lock (_lockObj)
            {
                var cn = Guid.NewGuid().ToString("n");
                _context.LicenseStorageModel.Add(new LicenseStorageModel
                {
                    Key = CredentialKeyNamePrefix + cn,
                    Content = credential,
                    CreationDateStr = GetCreationDateStr()
                });
                _context.SaveChanges();
            }
            return true;
        }

        public abstract TrialModel GetTrialLicenseInfo();

        /// <summary>
        /// Maps a plain item key to the stored Key. SaveLicenseItem, DeleteLicenseItem and
        /// LoadSavedLicenseItem all find rows through it.
        /// </summary>
        protected abstract string GetKeyIdentiy(string key);
        /// <summary>
        /// Chooses whether a newly created identity is returned raw or encoded. Later reads return
        /// what DecryptIdentity gives for the stored text.
        /// </summary>
        protected abstract string IdentityResultSelect(string rawId, string encryptedContents);
    }
}
