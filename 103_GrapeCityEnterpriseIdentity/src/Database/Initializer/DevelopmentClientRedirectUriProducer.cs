/*
 * Builds development sign-in redirect rows: local URIs for http-portal, then the cross product of
 * test URIs and "client_id_"-prefixed test client ids, materialized as one list.
 */
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class DevelopmentClientRedirectUriProducer: IStorageProducer<ClientRedirectUriModel>
{
    public IEnumerable<ClientRedirectUriModel> Produce()
    {
        var localRedirectUris = ClientRedirectUriStorageConsts.LocalRedirectUris.Select(r => new ClientRedirectUriModel("http-portal", r));
        var testRedirectUris = ClientRedirectUriStorageConsts.TestRedirectUris.SelectMany(r => ClientStorageConsts.TestClients.Select(id => new ClientRedirectUriModel("client_id_" + id, r)));
        return localRedirectUris.Concat(testRedirectUris).ToList();
    }
}
