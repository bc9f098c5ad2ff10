/*
 * Configuration import/export for the dashboards plugin's designer settings group, using the base
 * service's behaviour unchanged.
 */
namespace Grapecity.Enterprise.Server.Services.ImportExportService;

internal class DashboardDesignerSettingService : ConfigurationResourceService
{
    public override string Type => "sys-conf-dashboard-designer";

    protected override string PluginKey { get; } = "dashboards";
    protected override string SettingsGroupKey { get; } = "dashboardsDesignerConfiguration";
}
