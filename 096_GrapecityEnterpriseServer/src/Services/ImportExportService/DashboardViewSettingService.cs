/*
 * Configuration import/export for the dashboards plugin's viewer settings group, using the base
 * service's behaviour unchanged.
 */
namespace Grapecity.Enterprise.Server.Services.ImportExportService;

internal class DashboardViewSettingService : ConfigurationResourceService
{
    public override string Type => "sys-conf-dashboard-view";

    protected override string PluginKey { get; } = "dashboards";
    protected override string SettingsGroupKey { get; } = "dashboardsViewerConfiguration";
}
