/*
 * Holds the configuration section names used for OAuth and the claim type used for avatar mapping.
 */
namespace GrapeCity.Enterprise.Identity.OAuth
{
    public class OAuthConsts
    {
        public static readonly string AuthenticationConfigSection = "Authentication";
        public static readonly string OAuthConfigSection = "OAuth";

        public static readonly string Avatar = "avatar";
    }
}
