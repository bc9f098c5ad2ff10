/*
 * Looks up and saves per-user tokens for an external provider, keyed by provider, user id and an
 * optional set of custom parameters. Both methods load every row for that provider and user, then
 * pick the matching row in memory. Null parameters match only a row that has none. Otherwise the
 * match is the row whose parameters serialize to the same JSON text. StoreTokenAsync either
 * updates the matched row's token bytes or inserts a new row, then saves.
 */
using System.Text;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class ExternalUserTokenManagementService
        : ModelManagementServiceBase<string, ExternalUserTokenModel, ExternalUserTokenBizModel>,
        IExternalUserTokenManagementService
    {
        
        public ExternalUserTokenManagementService(ISDbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// Returns (null, null) when either key is empty or no row matches. The rows are read
        /// without tracking because nothing is changed.
        /// </summary>
        public async Task<(string id, string token)> GetTokenAsync(string provider, string userId, Dictionary<string, string> customParams = null)
        {
            if (string.IsNullOrEmpty(provider) || string.IsNullOrEmpty(userId))
            {
                return (null, null);
            }

            ExternalUserTokenModel tokenModel = null;
            // Provider is compared ignoring case by upper-casing both sides, so "abc" and "ABC"
            // find the same rows; userId must match exactly.
            string upperProvider = provider.ToUpper();
            var tokens = await DbContext.ExternalUserTokens.AsNoTracking()
                            .Where(t => t.Provider.ToUpper() == upperProvider && t.UserId == userId).ToListAsync();
            if (customParams != null)
            {
                string paramStr = JsonConvert.SerializeObject(customParams);
                tokenModel = tokens.FirstOrDefault(t => t.CustomParams != null && JsonConvert.SerializeObject(t.CustomParams) == paramStr);
            }
            else
            {
                tokenModel = tokens.FirstOrDefault(t => t.CustomParams == null);
            }

            return tokenModel == null ? (null, null) : (tokenModel.Id, tokenModel.Token);
        }

        public async Task<string> StoreTokenAsync(string provider, string userId, string token, Dictionary<string, string> customParams = null)
        {
            if (string.IsNullOrEmpty(provider) || string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(token))
            {
                return null;
            }
            string upperProvider = provider.ToUpper();
            // Loaded with tracking, since a matched row is modified and saved below.
            var tokens = await DbContext.ExternalUserTokens.Where(t => t.Provider.ToUpper() == upperProvider && t.UserId == userId).ToListAsync();

            ExternalUserTokenModel tokenModel = null;
            if (customParams != null)
            {
                string paramStr = JsonConvert.SerializeObject(customParams);
                tokenModel = tokens.FirstOrDefault(t => t.CustomParams != null && JsonConvert.SerializeObject(t.CustomParams) == paramStr);
            }
            else
            {
                tokenModel = tokens.FirstOrDefault(t => t.CustomParams == null);
            }
            if (tokenModel != null)
            {
                // The token is stored as its UTF-8 bytes, and the row keeps its id, provider and
                // parameters.
                tokenModel.TokenData = Encoding.UTF8.GetBytes(token);
                DbContext.ExternalUserTokens.Update(tokenModel);
            }
            else
            {
                tokenModel = new ExternalUserTokenModel(userId, provider, token, customParams);
                await DbContext.ExternalUserTokens.AddAsync(tokenModel);
            }
            await DbContext.SaveChangesAsync();

            // Returns the id of the row that was updated or added.
            return tokenModel.Id;
        }
    }
}
