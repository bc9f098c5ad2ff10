/*
 * Builds development post-logout redirect rows: each local URI for http-portal, plus every test
 * URI paired with every test client id prefixed "client_id_". For example, four test URIs and
 * three test ids give 12 rows, plus 2 local rows.
 */
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class DevelopmentClientPostLogoutRedirectUriProducer : IStorageProducer<ClientPostLogoutRedirectUriModel>
{
    public IEnumerable<ClientPostLogoutRedirectUriModel> Produce()
    {
        var localRedirectUris = ClientPostLogoutRedirectUriStorageConsts.LocalPostLogoutRedirectUris.Select(r => new ClientPostLogoutRedirectUriModel("http-portal", r));
        var testRedirectUris = ClientPostLogoutRedirectUriStorageConsts.TestPostLogoutRedirectUris.SelectMany(r => ClientStorageConsts.TestClients.Select(id => new ClientPostLogoutRedirectUriModel("client_id_" + id, r)));
        return localRedirectUris.Concat(testRedirectUris).ToList();
    }
}
