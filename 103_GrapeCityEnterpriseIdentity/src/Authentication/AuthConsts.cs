/*
 * Shared string constants: three configuration section names and an avatar key.
 */
namespace GrapeCity.Enterprise.Identity.Authentication;

public class AuthConsts
{
    public const string AuthenticationConfigSection = "Authentication";
    public const string OAuthConfigSection = "OAuth";
    public const string SSOConfigSection = "SSO";

    public const string Avatar = "avatar";
}
