namespace SharedMessages.Actors.SerializationData;

/// <summary>
/// Each value names a deployable module or a log source. All and Logs are aggregates. Members
/// should only be appended, because reordering changes stored numeric values.
/// </summary>
public enum DownloadableModuleName
{
    Monitor,
    All,
    ReportingWorker,
    CotWorker,
    DashboardWorker,
    MonitorUpdater,
    Server,
    Account,
    AnalysisModel,
    Dashboard,
    Dataset,
    Reporting,
    DataMonitoring,
    AnalysisDBPrimaryNode,
    AnalysisDBService,
    SchedulerService,
    Logs,
    ServerLog,
    SystemLog,
    ReportingWorkerLog,
    CotWorkerLog,
    DashboardWorkerLog,
    JavaDatasourceLog,
    MemoryDBLog,
    AnalysisDBPrimaryNodeLog,
    AnalysisDBServiceLog,
    SchedulerServiceLog
}
