namespace GrapeCity.Enterprise.Identity
{
    /// <summary>
    /// UserProviderTypes
    /// </summary>
    public enum UserProviderTypes
    {
        /// <summary>
        /// Local user, that is local user.
        /// </summary>
        Local,

        /// <summary>
        /// User from security provider.
        /// </summary>
        SecurityProvider,

        /// <summary>
        /// User from external provider.
        /// </summary>
        ExternalProvider,

        /// <summary>
        /// User from federation gateway.
        /// </summary>
        FederationGateway
    }
}
