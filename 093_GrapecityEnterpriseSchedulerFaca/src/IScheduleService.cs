/*
 * Scheduler contract that submits tasks, queries tasks and workers, and cancels tasks. It also
 * registers listeners and result consumers, each paired with a predicate over ScheduleTask.
 * RegisterStop takes a cancellation token and Start takes no arguments.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.TaskListener;

namespace Grapecity.Enterprise.Scheduler.Facade
{
    public interface IScheduleService
    {
        Task<TaskResult> Schedule(ScheduleTask task, CancellationToken token = default);

        Task<TaskInfo> QueryTask(string id, CancellationToken token = default);

        Task<TaskInfo[]> QueryAllTasks(CancellationToken token = default);


        Task<WorkerInfo> QueryWoker(string id, CancellationToken token = default);

        /// <summary>
        /// Looks workers up by a requirement string rather than by a single id.
        /// </summary>
        Task<WorkerInfo[]> QueryOneTypeWorker(string requirement, CancellationToken token = default);

        Task<WorkerInfo[]> QueryAllWorkers(CancellationToken token = default);

        Task<bool> CancelTask(string id, CancellationToken token = default);

        /// <summary>
        /// The predicate is stored with the listener so it can be matched against individual tasks.
        /// </summary>
        void AddWorkerTaskListener(IWorkerTaskListener listener, Predicate<ScheduleTask> predicate);

        void AddLocalTaskListener(ILocalTaskListener listener, Predicate<ScheduleTask> predicate);

        void AddConsumeResult(IConsumeResult consume, Predicate<ScheduleTask> predicate);

        void RegisterStop(CancellationToken stopToken);

        void Start();
    }
}
