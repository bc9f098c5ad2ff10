namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// Numeric values may be persisted, so keep existing numbers when adding members.
    /// </summary>
    public enum AssetTarget
    {
        DocumentPortalZh = 0,
        AdminPortalZh = 1,
        DocumentPortalEn = 2,
        ResourcePortalEn = 3,
        AdminPortalEn = 4,
        None = 5,
    }
}
