namespace GrapeCity.Enterprise.Identity
{
    /// <summary>
    /// The region the hosting program runs the identity service for (set by AddIdentityService).
    /// </summary>
    public static class IdentityRegionHolder
    {
        public static IdentityRegion IdentityRegion { get; set; } = IdentityRegion.US;
    }

    /// <summary>
    /// Every region the code tells apart; the first two share their values with <see cref="IdentityRegion"/>.
    /// </summary>
    public enum IdentityRegionDefines
    {
        CN = 0,
        US = 1,
        Mad = 2
    }
}
