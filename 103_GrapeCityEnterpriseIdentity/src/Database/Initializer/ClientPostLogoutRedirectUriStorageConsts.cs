/*
 * Holds per-environment post-logout redirect URI lists that the producers turn into client rows:
 * two local entries for http-portal, four test entries each paired with every test client, and
 * four Azure entries.
 */
namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class ClientPostLogoutRedirectUriStorageConsts
{
    public static string[] LocalPostLogoutRedirectUris =
    {
        "http://localhost:5000/signout-callback-oidc",
        "http://localhost:42002/signout-callback-oidc"
    };
    public static string[] TestPostLogoutRedirectUris =
    {
        "http://localhost:5000/account/logout",
        "http://localhost:5001/signout-callback-oidc",
        "http://localhost:5002/signout-callback-oidc",
        "http://localhost:5003/account/logout-callback"
    };
    /// <summary>
    /// Repeats the two local entries, then adds one remote host in both https and http forms.
    /// </summary>
    public static string[] AzurePostLogoutRedirectUris =
    {
        "http://localhost:5000/signout-callback-oidc",
        "http://localhost:42002/signout-callback-oidc",
        "https://docportal-dev.example/signout-callback-oidc",
        "http://docportal-dev.example/signout-callback-oidc"
    };
}
