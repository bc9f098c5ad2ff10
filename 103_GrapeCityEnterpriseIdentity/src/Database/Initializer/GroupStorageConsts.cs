namespace GrapeCity.Enterprise.Identity.Database.Initializer
{

    /// <summary>
    /// Group storage consts
    /// </summary>
    public static class GroupStorageConsts
    {
        /// <summary>
        /// The path delimiter of group.
        /// </summary>
        public const char GroupPathDelimiter = '/';

        /// <summary>
        /// Root group id
        /// </summary>
        public const string RootGroupId = "49AB81A6-A925-4597-9B66-7F045D079601";

        /// <summary>
        /// Default name of root group. {Magic String}
        /// </summary>
        public const string DefaultRootGroupName = "root";
    }
}
