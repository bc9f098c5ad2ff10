/*
 * Handles license storage for the region whose items are kept under keys starting with "#CN". Each
 * plain key is mapped to that prefix plus Base64 of its UTF-8 bytes, and listing returns every row
 * with the prefix. Trials are not supported, and new identities are returned unencoded.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Identity.Services.License
{
    /// <summary>
    /// 用于中国版的IdentityService
    /// </summary>
    public class LicenseStorageServiceCN : LicenseStorageServiceBase
    {
        public LicenseStorageServiceCN(ISDbContext dbContext, IConfiguration config) : base(dbContext, config)
        {
        }

        /// <summary>
        /// ToArray runs the database query, so building each pack and verifying its date happen in
        /// memory on the loaded rows.
        /// </summary>
        public override List<LicenseInfoPack> LoadSavedLicenseItems()
        {
            return DbContext.LicenseStorageModel
                .Where(s => s.Key.StartsWith(CNKeyNamePrefix))
                .ToArray()
                .Select(s =>
                {
                    return ToLicenseInfoPack(s);
                }).ToList();
        }

        public override TrialModel GetTrialLicenseInfo()
        {
            //中国版的不存在实例试用
            throw new NotSupportedException("CN version dit not support trial.");
        }

        protected override string GetKeyIdentiy(string key)
        {
            return FuncGetKeyIdentiy(key);
        }

        /// <summary>
        /// This is static so the same mapping can be passed to LicenseStorageHelper. For example,
        /// "ab" becomes "#CNYWI=".
        /// </summary>
        internal static string FuncGetKeyIdentiy(string key)
        {
            return CNKeyNamePrefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
        }

        protected override string IdentityResultSelect(string rawId, string encryptedContents)
        {
            return rawId;
        }
    }
}
