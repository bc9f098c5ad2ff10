/*
 * Resolves IdentityServer clients by id with a cache-aside lookup. The cache is checked first. On
 * a miss, the client management service's business model is converted to an IdentityServer Client
 * and cached for IdentityCacheHelper.DefaultExpiration (12 hours).
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.IdentityServer
{
    public class ClientStoreImpl : IClientStore
    {
        private readonly IClientManagementService _clientMgmt;
        private readonly ICache<Client> _cache;

        public ClientStoreImpl(IClientManagementService clientMgmt, ICache<Client> cache)
        {
            _clientMgmt = clientMgmt;
            _cache = cache;
        }

        public async Task<Client> FindClientByIdAsync(string clientId)
        {
            Client client = await _cache.GetAsync(clientId);
            // A null from the cache counts as a miss. Unknown ids are never cached, so each lookup
            // of a missing client reaches the service again and returns null.
            if (client == null)
            {
                ClientBizModel clientModel = await _clientMgmt.FindBizModelAsync(clientId);
                if (clientModel != null)
                {
                    client = clientModel.ToIdentity4Client();

                    await _cache.SetAsync(clientId, client, IdentityCacheHelper.DefaultExpiration);
                }
            }
            return client;
        }
    }
}
