/*
 * Maps each of the four Azure sign-in redirect URIs to a row for the "http-portal" client and
 * returns them as a list.
 */
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class AzureClientRedirectUriProducer : IStorageProducer<ClientRedirectUriModel>
{
    public IEnumerable<ClientRedirectUriModel> Produce()
    {
        return ClientRedirectUriStorageConsts.AzureRedirectUris.Select(r => new ClientRedirectUriModel("http-portal", r)).ToList();
    }
}
