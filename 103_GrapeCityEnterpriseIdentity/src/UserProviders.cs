namespace GrapeCity.Enterprise.Identity
{
    /// <summary>
    /// 用户提供者
    /// </summary>
    public static class UserProviders
    {
        /// <summary>
        /// 最早的本地用户。
        /// </summary>
        public const string Local = "local";
    }
}
