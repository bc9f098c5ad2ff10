namespace Grapecity.Enterprise.Server.Scheduler.Schedule
{
    /// <summary>
    /// Indicates the task type.
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// Export report.
        /// </summary>
        RptExport,

        /// <summary>
        /// Refresh dataset cache.
        /// </summary>
        DatasetRefresh,

        /// <summary>
        /// Export dashboard.
        /// </summary>
        DashboardExport,

        /// <summary>
        /// Refresh data source extract.
        /// </summary>
        DataSourceExtract,

        /// <summary>
        /// Clean up dataset cache.
        /// </summary>
        DatasetCleanup,

        /// <summary>
        /// Run the local task processor named by the task's InternalScheduleKey.
        /// </summary>
        InternalSchedule
    }
}
