/*
 * Lists scope names for seeding client scopes. The default set joins three standard OpenID Connect
 * scopes from IdentityServer4 with four custom API scope names, and the test set holds three
 * literal names.
 */
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class ClientScopeConsts
{
    /// <summary>
    /// 本地和开发环境的默认scope集合
    /// </summary>
    public static string[] DefaultClientScopes = new []
    {
        IdentityServer4.IdentityServerConstants.StandardScopes.OpenId,
        IdentityServer4.IdentityServerConstants.StandardScopes.Profile,
        IdentityServer4.IdentityServerConstants.StandardScopes.Email,
        "server_portal",
        "storage", 
        "scheduler", 
        "cache",
    };

    public static string[] TestClientScopes = new[]
    {
        "openid",
        "profile",
        "api1",
    };
}
