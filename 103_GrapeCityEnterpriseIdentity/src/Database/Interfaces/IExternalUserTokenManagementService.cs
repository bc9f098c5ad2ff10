/*
 * Declares the external user token storage contract, keyed by string. Tokens are stored and read
 * by provider, user id and optional custom parameters, and the read returns an id and token tuple.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IExternalUserTokenManagementService : IModelManagementService<string, ExternalUserTokenModel, ExternalUserTokenBizModel>
    {
        Task<string> StoreTokenAsync(string provider, string userId, string token, Dictionary<string, string> customParams = null);

        Task<(string id, string token)> GetTokenAsync(string provider, string userId, Dictionary<string, string> customParams = null);
    }
}
