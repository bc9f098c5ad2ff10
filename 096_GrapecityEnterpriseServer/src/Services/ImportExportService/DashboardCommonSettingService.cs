/*
 * Configuration import/export for the dashboards plugin's common settings group, using the base
 * service's behaviour.
 */
namespace Grapecity.Enterprise.Server.Services.ImportExportService;

internal class DashboardCommonSettingService : ConfigurationResourceService
{
    public override string Type => "sys-conf-dashboard-common";

    protected override string PluginKey { get; } = "dashboards";
    protected override string SettingsGroupKey { get; } = "dashboardsConfiguration";
}
