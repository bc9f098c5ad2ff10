using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Models
{
    /// <summary>
    /// The task type of a data monitoring run (DataMonitoringExecutionProcessor, registered as local
    /// processor "data-monitoring-execution"), in the form of the scheduler facade's built-in task
    /// types.
    /// </summary>
    public sealed class DataMonitoringExecution : TaskType
    {
        private DataMonitoringExecution() { }

        public override string UniqueType => "DataMonitoringExecution";

        public static DataMonitoringExecution Instance { get; } = new DataMonitoringExecution();
    }
}
