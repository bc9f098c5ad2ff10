/*
 * Factory that returns a new JobStoreService, typed as IJobStore, on each call.
 */
namespace Grapecity.Enterprise.LongRunningTask.Testing
{
    public static class LongRunningTaskTesting
    {
        public static IJobStore CreateJobStore()
            => new JobStoreService();
    }
}
