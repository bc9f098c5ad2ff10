/*
 * Shared constants for external login: the default external sign-in scheme name and the relative
 * callback paths for SSO and QR-code login.
 */
namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider
{
    public static class ExternalLoginProviderConstants
    {
        public const string DefaultSignInScheme = "idsrv.external";

        public const string ExternalUserSSOCallbackUrl = "/account/externaluserssocallback";

        public const string ExternalUserQRCallbackUrl = "/account/externaluserqrcallback";
    }
}
