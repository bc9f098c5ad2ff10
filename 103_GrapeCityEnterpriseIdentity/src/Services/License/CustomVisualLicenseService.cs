/*
 * Imports custom visual (CV) licenses from an uploaded file and answers per-id, per-major-version
 * license checks. AnalysisCVLicenseFileContent decrypts the upload and sets a status on each entry
 * from its signature, its linked license key and any stored row. It then parks the list in the
 * cache store under a new GUID session id. ImportCustomVisualLicenses must be called later with
 * that id: it takes the selected entries, replaces stored rows with the same CVID, caches each
 * imported content under "id:major" and drops the session entry. CheckCVLicenseAsync reads that
 * "id:major" cache first and falls back to verified database rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Global;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Caching;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    public class CustomVisualLicenseService: ICustomVisualLicenseService
    {
        private readonly ISDbContext _dbContext;
        /// <summary>
        /// Holds two kinds of entries: analysed upload lists keyed by a GUID session id, and single
        /// license contents keyed by "id:major" from CacheKey.
        /// </summary>
        private readonly ICustomVisualLicenseCacheStoreService _cacheStoreService;
        private readonly ILogger<CustomVisualLicenseService> _logger;
        private readonly ILicenseInfoService _licenseInfoService;

        public CustomVisualLicenseService(
            [FromServices] ICustomVisualLicenseCacheStoreService cacheStoreService,
            [FromServices] ILogger<CustomVisualLicenseService> logger,
            [FromServices] ILicenseInfoService licenseInfoService,
            ISDbContext dbContext
        )
        {
            _dbContext = dbContext;
            _cacheStoreService = cacheStoreService;
            _logger = logger;
            _licenseInfoService = licenseInfoService;
        }

        /// <summary>
        /// Analysis the uploaded cv license file content to cv models.
        /// </summary>
        /// <param name="fileContent"></param>
        /// <returns>The session id of the uploaded cv licenses.</returns>
        public async Task<(string, List<CustomVisualLicenseBizModel>)> AnalysisCVLicenseFileContent(Stream fileContent)
        {
            // 如果流已经被读取过，设置位置到起始位置
            if (fileContent.Position != 0)
            {
                // Rewinds so ReadToEnd sees the whole upload even if an earlier reader consumed
                // it; setting Position on a non-seekable stream throws NotSupportedException.
                fileContent.Position = 0;
            }

            // 读取流内容到字符串中
            string content;
            // Disposing the StreamReader also disposes fileContent by default, so the caller's
            // stream is closed once this method returns.
            using (StreamReader reader = new StreamReader(fileContent))
            {
                content = reader.ReadToEnd();
            }
            return await this.AnalysisFileContent(content);
        }
        /// <summary>
        /// Import cv licenses which have been analysised from uploaded cv license file.
        /// 1. Match the cached cv models with the selected cv license list(cached-fileanalysised-list).
        /// 2. Serialize the matched models to CV license storage models.
        /// 3. Clear the old data of the storage cv models to be imported.
        /// 4. Add storage cv models to db.
        /// 5. Cache the cv storage models to be imported.
        /// </summary>
        /// <param name="importCVLicenseList"></param>
        /// <returns></returns>
        public async Task ImportCustomVisualLicenses(string sessionId, List<CVLicenseImportInfo> importCVLicenseList)
        {
            // TryGet returns true when the session list is still cached; false means it expired or
            // was never stored under this id, so nothing is imported.
            var notExistFlag = _cacheStoreService.TryGet<List<CustomVisualLicenseBizModel>>(sessionId, out var lstCachedCvLicenseFileModel);
            if (!notExistFlag)
            {
                throw new Exception($"Waiting too long, uploaded CV licenses have been lost.");
            }
            
            var lstModels = new List<CustomVisualLicenseStorageModel>();
            // A cached model is kept when any selected item has the same Id and the same major
            // version, e.g. import {Id "a", Version "2.5"} keeps cached "a" at "2.1.0" but not "a"
            // at "3.0".
            lstCachedCvLicenseFileModel
                .Where(m => importCVLicenseList.Any(import => import.Id == m.LicenseContent.Id && IsSameMajorVersion(import.Version, m.LicenseContent.Version)))
                .ToList()
                .ForEach(m => lstModels.Add(CustomVisualLicenseStorageModel.FromBizModel(m)));


            var cvList = lstModels.Select(m => m.CVID).ToList();
            // Loads every stored row for the chosen CVIDs, whatever their version, so the loop
            // below removes them all and an import replaces every stored version of that CV.
            var lstExistedModels = await _dbContext.CustomVisualLicenseModel.Where(m => cvList.Contains(m.CVID)).ToListAsync();

            var lstToAddModels = new List<CustomVisualLicenseStorageModel>();
            var lstToRemoveModels = new List<CustomVisualLicenseStorageModel>();
            var licenseKeyList = new List<string>();

            var cacheList = new List<CVLicenseBizModelContent>();
            // For each chosen model, its older rows are queued for removal, the model is stamped
            // and queued for insertion, and its content is parsed for the cache.
            foreach (var model in lstModels)
            {
                var matched = lstExistedModels.Where(m => m.CVID == model.CVID);
                if (matched != null)
                {
                    lstToRemoveModels.AddRange(matched);
                }
                // Both timestamps use local time and are the same for a fresh import.
                model.CreateTime = DateTime.Now;
                model.ModifyTime = DateTime.Now;
                lstToAddModels.Add(model);
                licenseKeyList.Add(model.LicenseKey);

                //cache
                cacheList.Add(JsonConvert.DeserializeObject<CVLicenseBizModelContent>(model.Content));
            }

            // Removals and additions are only staged here; the single SaveChangesAsync below
            // writes both, so old rows and new rows change together.
            if (lstToRemoveModels.Count > 0)
            {
                _dbContext.CustomVisualLicenseModel.RemoveRange(lstToRemoveModels);
            }

            if (lstToAddModels.Count > 0)
            {
                await _dbContext.CustomVisualLicenseModel.AddRangeAsync(lstToAddModels);
            }

            if (lstToAddModels.Count > 0 || lstToRemoveModels.Count > 0)
            {
                // Skipped when nothing was staged, e.g. when no cached entry matched the
                // selection.
                await _dbContext.SaveChangesAsync();
            }

            //cache
            if (cacheList.Count > 0)
            {
                // Each imported content is cached under "id:major", e.g. Id "x" with Version
                // "2.3.1" gives "x:2", which is the key GetCVLicense later reads.
                cacheList.ForEach(entry => _cacheStoreService.AddOrUpdate(CacheKey(entry.Id, entry.Version), entry));
            }

            // The data is already saved at this point, so a failure to drop the session list is
            // only logged and the import still succeeds.
            try
            {
                _cacheStoreService.Delete(sessionId);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "delete uploaded cv licenses failed.");
            }
        }

        /// <summary>
        /// Analysis the cv license file content.
        /// </summary>
        /// <param name="licenseFileContent"></param>
        /// <returns></returns>
        private async Task<(string, List<CustomVisualLicenseBizModel>)> AnalysisFileContent(string licenseFileContent)
        {
            try
            {

                const string Key1 = "RSA_PRIVATE_KEY_PLACEHOLDER";
                // The upload starts with four decimal digits giving the length N of an
                // RSA-encrypted segment, followed by those N characters and then the AES-encrypted
                // payload. The RSA segment decrypts to the AES key, and that key decrypts the
                // payload to a JSON array of {Content, Signature}. A non-numeric prefix or a
                // too-short file throws and is logged and rethrown below.
                int keyLength      = int.Parse(licenseFileContent.Substring(0, 4));
                string rsaKey      = licenseFileContent.Substring(4, keyLength);
                string aesKey      = licenseFileContent.Substring(4 + keyLength);
                string decAesKey   = EncryptHelper.RSADecrypt(Key1, rsaKey);
                string decFileContent = EncryptHelper.AESDecrypt(decAesKey, aesKey);
                var lstCvLicenseModel = JsonConvert.DeserializeObject<List<CVLicenseFileModelContent>>(decFileContent);


                var lstCvLicenseFileModel = new List<CustomVisualLicenseBizModel>();

                // Memoizes license lookups per normalized key, null results included, so entries
                // sharing a key call GetSimplifiedLicenseInfo only once per upload.
                var dicCyravexKeyToLicense = new Dictionary<string, SimplifiedLicenseInfo>();

                foreach (var cvLicenseModel in lstCvLicenseModel)
                {
                    // Every entry is added to the result, failed ones too, so the caller sees a
                    // status for each line of the file; the status starts as Valid or Invalid from
                    // the signature and may be narrowed below.
                    var model = new CustomVisualLicenseBizModel()
                    {
                        Content = cvLicenseModel.Content,
                        Signature = cvLicenseModel.Signature,
                    };
                    lstCvLicenseFileModel.Add(model);
                    model.Validity =
                        CheckSignature(cvLicenseModel.Signature, cvLicenseModel.Content) ? "Valid" : "Invalid";

                    if (model.IsValid)
                    {
                        // Only entries passing IsValid get LicenseContent parsed; the others keep
                        // it null, which is why later lookups use LicenseContent?.Id.
                        model.LicenseContent =
                            JsonConvert.DeserializeObject<CVLicenseBizModelContent>(cvLicenseModel.Content);

                        // Dashes are stripped so "AB-CD" and "ABCD" resolve to the same license
                        // and share one memo entry.
                        var cyravexLicenseKey = (model.LicenseContent.CyravexLicenseKey ?? "").Replace("-", "");
                        if (!dicCyravexKeyToLicense.TryGetValue(cyravexLicenseKey, out var cachedInfo))
                        {
                            cachedInfo = this.GetValidCyravexLicense(cyravexLicenseKey);
                            dicCyravexKeyToLicense.Add(cyravexLicenseKey, cachedInfo);
                        }

                        // An entry is disabled when its key has no Licensed or GracePeriod
                        // license, or when that license is a trial and the CV license is
                        // Perpetual; continue keeps Expired from overwriting Disabled.
                        if (cachedInfo == null
                            || (cachedInfo.IsTrial &&
                                string.Equals(model.LicenseContent.LicenseType, "Perpetual",
                                    StringComparison.OrdinalIgnoreCase)) //标准版CV license需要PRO专业版的WYN license 
                           )
                        {
                            model.Validity = "Disabled";
                            continue;
                        }

                        if (model.LicenseContent.IsExpired())
                        {
                            model.Validity = "Expired";
                        }
                    }
                }

                // Ids come only from entries for which IsValid holds after the status changes
                // above.
                var cvIdList = lstCvLicenseFileModel.Where(c => c.IsValid).Select(c => c.LicenseContent.Id).ToList();
                // Builds a map keyed by CVID; ToDictionaryAsync throws if two stored rows share a
                // CVID, and that error is logged and rethrown by the catch below.
                var dicExistedCustomVisuals = await _dbContext.CustomVisualLicenseModel.Where(m => cvIdList.Contains(m.CVID))
                    .ToDictionaryAsync(m => m.CVID);

                foreach (var cvModel in lstCvLicenseFileModel)
                {
                    // A stored row with the same id overrides any earlier status with Existed and
                    // attaches the stored license, so the caller can show what an import would
                    // replace.
                    if (dicExistedCustomVisuals.TryGetValue(cvModel.LicenseContent?.Id ?? "",
                            out var existed))
                    {
                        cvModel.Validity = "Existed";
                        cvModel.ExistedLicense = existed.ToBizModel();
                    }
                }

                // A fresh GUID keys this upload's list, so concurrent uploads never share a
                // session entry; ImportCustomVisualLicenses needs this id back.
                var strCacheKey = Guid.NewGuid().ToString();
                _cacheStoreService.AddOrUpdate(strCacheKey, lstCvLicenseFileModel);
                return (strCacheKey, lstCvLicenseFileModel);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Analysis CV license file content failed.");
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// Get cv licenses from db storage.
        /// </summary>
        /// <returns></returns>
        public async Task<List<CustomVisualLicenseBizModel>> GetCVLicenseModelsAsync()
        {
            // Read-only listing, so rows are not tracked by the context.
            var data = await _dbContext.CustomVisualLicenseModel.AsNoTracking().ToListAsync();
            return data.Select(m => m.ToBizModel()).ToList();
        }

        /// <summary>
        /// Delete a CustomVisualLicenseModel.
        /// </summary>
        /// <param name="modelId"></param>
        /// <returns></returns>
        public async Task<bool> DeleteAsync(string modelId)
        {    
            // Looks up by primary key, so modelId must be that key value.
            var entity = await this._dbContext.CustomVisualLicenseModel.FindAsync(modelId);
            if (entity != null)
            {
                var entityModel = _dbContext.CustomVisualLicenseModel.Remove(entity);
                if (entityModel == null)
                {
                    return false;
                }
                // Exactly one row should be affected; only then is the matching "id:major" cache
                // entry evicted, so later checks stop finding the deleted license.
                var count = await _dbContext.SaveChangesAsync();
                if (count == 1)
                {
                    this._cacheStoreService.Delete(CacheKey(entityModel.Entity!.CVID, entityModel.Entity.Version));
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Check the CV license if it is valid based on id and version.
        /// </summary>
        /// <param name="cvId"></param>
        /// <param name="cvVersion"></param>
        /// <returns></returns>
        public async Task<CVLicenseCheckResult> CheckCVLicenseAsync(string cvId, string cvVersion)
        {
            // Version.TryParse needs at least major.minor, so "2" is rejected with this same
            // exception while "2.0" passes.
            if (string.IsNullOrEmpty(cvId) || string.IsNullOrEmpty(cvVersion) || !Version.TryParse(cvVersion, out var version))
            {
                throw new Exception("The id or version is null or empty.");
            }

            var cvLicense = await GetCVLicense(cvId, version);

            return ValidateCVLicense(cvLicense, version);
        }

        /// <summary>
        /// Get the CV License content of matched verion based on Id.
        /// </summary>
        /// <param name="cvId"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private async Task<CVLicenseBizModelContent> GetCVLicense(string cvId, Version version)
        {
            // Example: cvId "c1" with version 3.2 gives "c1:3", so checks for any 3.x version
            // share one cache entry.
            var key = CacheKey(cvId, version);
            if (!_cacheStoreService.TryGet(key, out CVLicenseBizModelContent cvLicense))
            {
                // On a miss the database result is read and passed to AddOrUpdate even when it is
                // null; a cache failure is only logged so the check still completes.
                cvLicense = await GetCVLicensesFromDb(cvId, version);
                try
                {
                    _cacheStoreService.AddOrUpdate(key, cvLicense);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, $"Set CV license cache failed.");
                }
            }
            return cvLicense;
        }

        /// <summary>
        /// Get a CV from db based on id and version：matched major version.
        /// </summary>
        /// <param name="cvId"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private async Task<CVLicenseBizModelContent> GetCVLicensesFromDb(string cvId, Version version)
        {
            // All rows for the id are loaded and matched in memory, because IsSameMajorVersion is
            // a C# method; the first row with the same major wins.
            var data = await _dbContext.CustomVisualLicenseModel.Where(m => m.CVID == cvId ).ToListAsync();
            var model = data.FirstOrDefault(m => IsSameMajorVersion(m.Version, version.ToString()));
            if (model == null)
            {
                return null;
            }

            var bizModel = model.ToBizModel();
            // The stored Content must carry a valid signature, and its parsed form must agree
            // field by field with the LicenseContent that ToBizModel yields. Dates are compared by
            // date part and the license type ignoring case. Any mismatch returns null, which
            // ValidateCVLicense reports as an empty result.
            var content = JsonConvert.DeserializeObject<CVLicenseBizModelContent>(model.Content);

            if (!CheckSignature(bizModel.Signature, bizModel.Content) ||
                content.Id != bizModel.LicenseContent.Id ||
                content.Name != bizModel.LicenseContent.Name ||
                content.Version != bizModel.LicenseContent.Version ||
                content.LicenseKey != bizModel.LicenseContent.LicenseKey ||
                string.Compare(content.LicenseType, bizModel.LicenseContent.LicenseType, StringComparison.OrdinalIgnoreCase) != 0 ||
                DateTime.Compare(content.ExpirationDate.Date, bizModel.LicenseContent.ExpirationDate.Date) != 0 ||
                DateTime.Compare(content.RegistrationTime.Date, bizModel.LicenseContent.RegistrationTime.Date) != 0)
            {
                return null;
            }
            return content;
        }

        /// <summary>
        /// Validate the cv license and configure the license type: trial or perpetual.
        /// </summary>
        /// <param name="cvLicense"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private CVLicenseCheckResult ValidateCVLicense(CVLicenseBizModelContent cvLicense, Version version)
        {
            var checkResult = new CVLicenseCheckResult();
            // A null license or a different major version returns the default result with no id,
            // name or type set.
            if (cvLicense == null || cvLicense.GetVersion().Major != version.Major)
            {
                return checkResult;
            }

            // The linked license is looked up on every check rather than taken from the CV cache,
            // so its current status always decides the outcome.
            var cyravexLicense = GetValidCyravexLicense((cvLicense.CyravexLicenseKey ?? "").Replace("-", ""));

            if (cyravexLicense == null
                || (cyravexLicense.IsTrial && string.Equals(cvLicense.LicenseType, "Perpetual",
                    StringComparison.OrdinalIgnoreCase)) //标准版CV license需要PRO专业版的WYN license 
               )
            {
                return checkResult;
            }

            
            checkResult.Id = cvLicense.Id;
            checkResult.Name = cvLicense.Name;
            checkResult.Version = cvLicense.Version;
            // Only Trial licenses can expire; any other type string is reported as Perpetual with
            // Normal status and no expiry check.
            if (string.Equals(cvLicense.LicenseType, "Trial", StringComparison.OrdinalIgnoreCase))
            {
                checkResult.Type = "Trial";
                checkResult.Status = cvLicense.IsExpired()
                    ? CVLicenseStatus.Expired
                    : CVLicenseStatus.Normal;
            }
            else
            {
                checkResult.Type = "Perpetual";
                checkResult.Status = CVLicenseStatus.Normal;
            }

            return checkResult;
        }

        /// <summary>
        /// Returns the license only for a non-empty key whose status is Licensed or GracePeriod;
        /// every other case yields null, which callers treat as disabled.
        /// </summary>
        private SimplifiedLicenseInfo GetValidCyravexLicense(string cyravexLicenseKey)
        {
            if (string.IsNullOrEmpty(cyravexLicenseKey))
            {
                return null;
            }
            var licenseInfo = this._licenseInfoService.GetSimplifiedLicenseInfo(cyravexLicenseKey);
            if (licenseInfo == null)
            {
                return null;
            }

            if (licenseInfo.LicenseStatus != PureLicenseStatus.Licensed && licenseInfo.LicenseStatus != PureLicenseStatus.GracePeriod)
            {
                return null;
            }

            return licenseInfo;
        }

        #region Aid methods
        /// <summary>
        /// Verifies the signature over the raw Content string with a fixed RSA public key in XML
        /// form, using a 2048-bit key size.
        /// </summary>
        private static bool CheckSignature(string signature, string content)
        {
            return EncryptHelper.CheckSignature(
                "<RSAKeyValue><Modulus>qMQYw55Fvliuhf1bpoFSSLyhsqDGB/cRgb6CwR7o5os9UlmrJTUkueY7pFsk4Dm/e6vJXWADnJmjyn1Xm9C/AfOSt3tXvaiO/0zAIjV+pmhERdmNhdBjTY38xEDussWZJ579VRIIMMK+W+xxytVTMMQbnkpWZbquBfBas/Vv2x8QPWLkOTiXkKCbnXRA+5IoIj7U6Ogyi6F41MJk7A/jukzE5BMm4k7HjUgljdadQb/dPIaSQPlYNvFgMUn1354aNNahB6fgM5eDY2UnE5NLZtr6D8znQQK1epPe/J8bwoFJsLYmRh0K/qe/x9IC0SoeWV5zPhEuk0drccqPSydp8Q==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>",
                signature, content, useKeySize: 2048);
        }

        /// <summary>
        /// Returns false when either string fails to parse, e.g. "2" against "2.0" is false because
        /// "2" alone does not parse, while "2.0" against "2.9.1" is true.
        /// </summary>
        private static bool IsSameMajorVersion(string version1, string version2)
        {
            if (Version.TryParse(version1, out var v1) && Version.TryParse(version2, out var v2))
            {
                return v1.Major == v2.Major;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the version string does not parse; otherwise it gives the same
        /// "id:major" format as the Version overload, so import, delete and check agree on keys.
        /// </summary>
        private static string CacheKey(string id, string version)
        {
            if (Version.TryParse(version, out var v)){
                return $"{id}:{v.Major}";
            }
            return null;
        }

        private static string CacheKey(string id, Version version)
        {
            return $"{id}:{version.Major}";
        }
        #endregion
        
        /// <summary>
        /// Mapped to the data structure of exported cv files by partners.
        /// </summary>
        private class CVLicenseFileModelContent
        {
            /// <summary>
            /// Raw JSON of one license; the signature is verified over this exact string before it
            /// is parsed.
            /// </summary>
            public string Content { get; set; }

            public string Signature { get; set; }
        }
        
        private static class CVKeys
        {
            public const string Key1 = "RSA_PRIVATE_KEY_PLACEHOLDER";
            public const string Key2 = "<RSAKeyValue><Modulus>qMQYw55Fvliuhf1bpoFSSLyhsqDGB/cRgb6CwR7o5os9UlmrJTUkueY7pFsk4Dm/e6vJXWADnJmjyn1Xm9C/AfOSt3tXvaiO/0zAIjV+pmhERdmNhdBjTY38xEDussWZJ579VRIIMMK+W+xxytVTMMQbnkpWZbquBfBas/Vv2x8QPWLkOTiXkKCbnXRA+5IoIj7U6Ogyi6F41MJk7A/jukzE5BMm4k7HjUgljdadQb/dPIaSQPlYNvFgMUn1354aNNahB6fgM5eDY2UnE5NLZtr6D8znQQK1epPe/J8bwoFJsLYmRh0K/qe/x9IC0SoeWV5zPhEuk0drccqPSydp8Q==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            public const string Key3 = "<RSAKeyValue><Modulus>vqbsX+qC2qYCQroPwUk8eyvD4aIaBdFUNrsl1IdEeBQtrS4e7+4Z9RjesHvf6QjypmVcSg8cVNXmh17V1IXH8os78bg1nF2z1qmdlsRUyutpHFbpBZ2LRrvbCMPX/E0/FhAng4clSkuzMlH565J8IVZz+JRISuL4EmuEHoKHJchi8xMjckYRAGjcijDQkTmXD69nZeJlCKiN89uQbRPOLtYczHrmPydnr1u+fYZnvxgc1C48hS0AK04r/V5UrtPud/fQAOOVjdPG7qS2uj4DoEjZ7UgUW5HQzFumYhh+N8Hp5qC9dcjB5ur0yM638UVm8032rzoSqb8RdMbFqGS9zQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        }
        
    }

    
}
