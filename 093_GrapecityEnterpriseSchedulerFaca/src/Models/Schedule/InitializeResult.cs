/*
 * Pairs a response, Done, with an array of sub-task requests.
 */
namespace Grapecity.Enterprise.Scheduler.Facade.Models.Schedule
{
    public sealed class InitializeResult
    {
        public TaskResponseMessage Done { get; set; }
        public TaskRequestMessage[] SubTasks { get; set; }
    }
}
