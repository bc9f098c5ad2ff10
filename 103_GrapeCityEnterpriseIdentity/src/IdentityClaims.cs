namespace GrapeCity.Enterprise.Identity
{
    /// <summary>
    /// Identity claims
    /// </summary>
    public static class IdentityClaims
    {
        /// <summary>
        /// userid, for IDS-Local user id
        /// </summary>
        public const string UserId = "userid";

        /// <summary>
        /// avatar
        /// </summary>
        public const string Avatar = "avatar";

        /// <summary>
        /// full_name, Full name or display name
        /// </summary>
        public const string FullName = "full_name";

        /// <summary>
        /// euti, External User Token Id
        /// </summary>
        public const string ExternalUserTokenId = "euti";

        /// <summary>
        /// organization
        /// </summary>
        public const string Organization = "organization";
    }
}
