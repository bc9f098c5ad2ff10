/*
 * Runs JobImpl's execution unchanged, but Quartz won't overlap runs of one job detail.
 */
namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    using Newtonsoft.Json;
    using Quartz;

    [DisallowConcurrentExecution]
    public class DatasetJobImpl : JobImpl
    {
        
    }
}
