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
        // Targets the plug-ins name; the server hands the name to the front end.
        About,
        Admin,
        Portal,
        PortalPreload,
        DesignTime,
        ReportView,
        ReportDesigner,
        DataAnalyts,
        DataSourceDesigner,
        DataSourceView,
    }
}
