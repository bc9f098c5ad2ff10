namespace GrapeCity.Enterprise.Identity
{
    /// <summary>
    /// Tenant claims
    /// </summary>
    public static class TenantClaims
    {
        /// <summary>
        /// Id
        /// </summary>
        public const string Id = "Id";

        /// <summary>
        /// Name
        /// </summary>
        public const string Name = "Name";

        /// <summary>
        /// Path separated with "/"
        /// </summary>
        public const string Path = "Path";

        /// <summary>
        /// Id path separated with "/"
        /// </summary>
        public const string IdPath = "IdPath";
    }
}
