namespace GrapeCity.Enterprise.Identity.Authentication.SSO
{
    public enum SSOAuthProtocol
    {
        /// <summary>
        /// UNKNOWN is first, so it is the default value of the enum; AuthProtocol falls back to it
        /// on any parse failure.
        /// </summary>
        UNKNOWN, // not SSO auth protocol
        CAS, // CAS auth protocol
        OIDC, // OpenId auth
        OAUTH,
        SAML
    }
}
