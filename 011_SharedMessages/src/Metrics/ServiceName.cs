/*
 * Seven service names; Server is zero, so it is the default value.
 */
namespace SharedMessages.Metrics;

public enum ServiceName
{
    Server,
    Portal,
    Monitor,
    ReportWorker,
    CotWorker,
    DashboardWorker,
    DataSourceService
}
