/*
 * Turns each of the four Azure post-logout URIs into a row for the "http-portal" client and
 * returns them as a materialized list.
 */
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class AzureClientPostLogoutRedirectUriProducer : IStorageProducer<ClientPostLogoutRedirectUriModel>
{
    public IEnumerable<ClientPostLogoutRedirectUriModel> Produce()
    {
        return ClientPostLogoutRedirectUriStorageConsts.AzurePostLogoutRedirectUris
            .Select(r => new ClientPostLogoutRedirectUriModel("http-portal", r)).ToList();
    }
}
