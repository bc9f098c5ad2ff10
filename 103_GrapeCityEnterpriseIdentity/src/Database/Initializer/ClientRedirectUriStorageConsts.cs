/*
 * Holds the per-environment sign-in redirect URI lists used for seeding: two local entries for
 * http-portal, four test entries that are paired with every test client, and four Azure entries.
 */
namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class ClientRedirectUriStorageConsts
{
    public static string[] LocalRedirectUris =
    {
        "http://localhost:5000/signin-oidc",
        "http://localhost:42002/signin-oidc"
    };
    public static string[] TestRedirectUris =
    {
        "http://localhost:5000/account/testlogincallback",
        "http://localhost:5001/signin-oidc",
        "http://localhost:5002/signin-oidc",
        "http://localhost:5003/account/signin-callback"
    };
    /// <summary>
    /// The first two entries match the local list, and the last two are one remote host in https
    /// and http forms.
    /// </summary>
    public static string[] AzureRedirectUris =
    {
        "http://localhost:5000/signin-oidc",
        "http://localhost:42002/signin-oidc",
        "https://docportal-dev.example/signin-oidc",
        "http://docportal-dev.example/signin-oidc"
    };
}
