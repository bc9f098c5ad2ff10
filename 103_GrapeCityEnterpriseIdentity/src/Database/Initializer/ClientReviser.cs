/*
 * Brings stored clients in line with configuration and fixed token rules. For each configured
 * client that already exists, it rebuilds CORS origins, sign-in and post-logout redirect URIs from
 * a list of base addresses, adding missing rows and removing unlisted ones. It then sets refresh
 * token lifetimes on every client and access token settings on two named clients.
 */
using Microsoft.Extensions.Configuration;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class ClientReviser: IStorageReviser
{
    private readonly ISDbContext _dbContext;
    private readonly IConfiguration _config;
    public ClientReviser(ISDbContext dbContext, IConfiguration config)
    {
        _dbContext = dbContext;
        _config = config;
    }

    /// <summary>
    /// The token and delegation edits change tracked client entities and reach the database only
    /// through the SaveChanges call that closes this method.
    /// </summary>
    public void Revise()
    {
        UpdateUrls();
        UpdateRefreshTokenLifeTime();
        UpdateAccessTokenLifeTime();
        UpdateDelegationClient();
        _dbContext.SaveChanges();
    }

    private void UpdateUrls()
    {
        var clients = new List<ClientSetting>();
        // With no ClientSettings section the list stays empty, so nothing is changed or saved
        // here.
        _config.Bind("ClientSettings", clients);
        if (clients.Any())
        {
            foreach (var client in clients)
            {
                if (string.IsNullOrEmpty(client.ClientId) || client.AllowedUris.IsNullOrEmpty())
                {
                    continue;
                }

                // Configuration only adds URI rows for clients that already exist and never
                // creates a client.
                if (!_dbContext.Clients.Any(c => c.ClientId == client.ClientId))
                {
                    continue;
                }

                // De-duplication ignores case and works on the bases, before any suffix is
                // appended; these sequences are lazy and re-run on each enumeration.
                var uris = client.AllowedUris.Distinct(StringComparer.OrdinalIgnoreCase);
                // A base ending in '/' gets "signin-oidc", otherwise "/signin-oidc", so a base
                // with or without a trailing slash yields the same URI.
                var redirectedUris = uris.Select(u => u.EndsWith('/') ? u + "signin-oidc" : u + "/signin-oidc");
                var postLogoutRedirectedUris = uris.Select(
                    u => u.EndsWith('/') ? u + "signout-callback-oidc" : u + "/signout-callback-oidc");
                // The bases themselves serve as the allowed CORS origins.
                UpdateAllowedCorsOrigins(client.ClientId,uris);
                UpdateRedirectUris(client.ClientId,redirectedUris);
                UpdatePostLogoutRedirectUris(client.ClientId,postLogoutRedirectedUris);
            }

            // Saves the URL changes for all configured clients before the token edits run.
            _dbContext.SaveChanges();
        }
    }

    /// <summary>
    /// Syncs one client's origins, matching on upper-cased text so case alone neither adds nor
    /// removes a row. Rows to add come from a per-origin database check run when AddRange
    /// enumerates the lazy sequence. Rows to remove are this client's stored origins absent from
    /// the list; that query reads the database, so the pending adds are not removal candidates.
    /// </summary>
    private void UpdateAllowedCorsOrigins(string clientId, IEnumerable<string>? corsOrigins)
    {
        var addedCorsOrigins = corsOrigins.Where(o =>
            o != null && !_dbContext.ClientCorsOrigins.Any(cco => cco.ClientId == clientId && cco.Origin.ToUpper() == o.ToUpper())).Select(a => new ClientCorsOriginModel(clientId, a));
            
        var upperCorsOrigins = corsOrigins.IsNullOrEmpty()?Enumerable.Empty<string>():corsOrigins.Where(o=>!string.IsNullOrEmpty(o)).Select(o=>o.ToUpper());

        var removedCorsOrigins = _dbContext.ClientCorsOrigins.Where(cco =>
            cco.ClientId == clientId && !upperCorsOrigins.Contains(cco.Origin.ToUpper()));

        _dbContext.ClientCorsOrigins.AddRange(addedCorsOrigins);
        _dbContext.ClientCorsOrigins.RemoveRange(removedCorsOrigins);
    }

    /// <summary>
    /// Same sync for sign-in URIs: stored X with incoming x and Y keeps X, adds Y and removes any
    /// other stored entry.
    /// </summary>
    private void UpdateRedirectUris(string clientId, IEnumerable<string>? redirectUris)
    {
        var addedRedirectUris =
            redirectUris.Where(r =>
                r != null &&
                !_dbContext.ClientRedirectUris.Any(cru => cru.ClientId == clientId && cru.RedirectUri.ToUpper() == r.ToUpper())).Select(a => new ClientRedirectUriModel(clientId, a));
            
        var upperRedirectUris = redirectUris.IsNullOrEmpty()?Enumerable.Empty<string>():redirectUris.Where(r=>!string.IsNullOrEmpty(r)).Select(r=>r.ToUpper());

        var removedRedirectUris = _dbContext.ClientRedirectUris.Where(cru =>
            cru.ClientId == clientId && !upperRedirectUris.Contains(cru.RedirectUri.ToUpper()));

        _dbContext.ClientRedirectUris.AddRange(addedRedirectUris);
        _dbContext.ClientRedirectUris.RemoveRange(removedRedirectUris);
    }

    /// <summary>
    /// Same sync again for post-logout URIs, scoped to this client id.
    /// </summary>
    private void UpdatePostLogoutRedirectUris(string clientId,IEnumerable<string> postLogoutRedirectUris)
    {
        var addedPostLogoutRedirectUris =
            postLogoutRedirectUris.Where(r =>
                r != null && !_dbContext.ClientPostLogoutRedirectUris.Any(cplru =>
                    cplru.ClientId == clientId && cplru.PostLogoutRedirectUri.ToUpper() == r.ToUpper()))
                .Select(a => new ClientPostLogoutRedirectUriModel(clientId, a));

        var upperUris = postLogoutRedirectUris.IsNullOrEmpty()?Enumerable.Empty<string>():postLogoutRedirectUris.Where(u=>!string.IsNullOrEmpty(u)).Select(u=>u.ToUpper());
            
        var removedPostLogoutRedirectUris = _dbContext.ClientPostLogoutRedirectUris.Where(cplru =>
            cplru.ClientId == clientId && !upperUris.Contains(cplru.PostLogoutRedirectUri.ToUpper()));

        _dbContext.ClientPostLogoutRedirectUris.AddRange(addedPostLogoutRedirectUris);
        _dbContext.ClientPostLogoutRedirectUris.RemoveRange(removedPostLogoutRedirectUris);
    }

    /// <summary>
    /// Applies to every stored client, not only configured ones: 315360000 seconds is 10 × 365 ×
    /// 86400.
    /// </summary>
    private void UpdateRefreshTokenLifeTime()
    {
        foreach (var clientModel in _dbContext.Clients)
        {
            //刷新令牌过期时间修改为10年
            clientModel.AbsoluteRefreshTokenLifetime = 315360000;
            //刷新令牌绝对过期时间不能小于刷新令牌可复用的最大时间 10年
            clientModel.SlidingRefreshTokenLifetime = 315360000;
        }
    }

    /// <summary>
    /// If no http-portal client is stored, nothing is changed.
    /// </summary>
    private void UpdateAccessTokenLifeTime()
    {
        var clientModel= _dbContext.Clients.FirstOrDefault(c => c.ClientId == "http-portal");
        //http-portal客户端生成的access token 改成过期时间1小时
        if (clientModel!= null)
        {
            clientModel.AccessTokenLifetime = 3600;
        }

    }
    /// <summary>
    /// For the delegation client, if it is stored, this turns on offline access and sets a
    /// 3600-second (one hour) access token lifetime.
    /// </summary>
    private void UpdateDelegationClient()
    {
        var clientModel= _dbContext.Clients.FirstOrDefault(c => c.ClientId == "delegation");

        if (clientModel != null)
        {

            if (!clientModel.AllowOfflineAccess)
            {
                clientModel.AllowOfflineAccess = true;
            }

            clientModel.AccessTokenLifetime = 3600;
        }
    }
}
