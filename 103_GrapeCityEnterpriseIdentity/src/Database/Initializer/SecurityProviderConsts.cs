namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    /// <summary>
    /// Security provider consts
    /// </summary>
    public static class SecurityProviderConsts
    {
        /// <summary>
        /// Local provider name magic string. Do NOT change
        /// </summary>
        public const string ProviderName = "local";
        /// <summary>
        /// Local provider description.
        /// </summary>
        public const string ProviderDescription = "The built-in account management system provided by local identity service.";
    }
}
