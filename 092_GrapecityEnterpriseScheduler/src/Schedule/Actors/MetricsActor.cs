using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Akka.Event;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors
{
    /// <summary>
    /// Keeps the metrics of the schedule node: the worker nodes seen by the dispatchers with their
    /// running task counts, and the tasks reported by the executors. Lives at /user/schedule/metrics
    /// and answers the query messages with the matching response carrying the same QueryID.
    /// </summary>
    internal class MetricsActor : ReceiveActor
    {
        /// <summary>
        /// Finished tasks are kept this long so their outcome can still be queried.
        /// </summary>
        private static readonly TimeSpan FinishedTaskRetention = TimeSpan.FromHours(1);

        private readonly ILoggingAdapter _logger;
        private readonly Dictionary<string, WorkerInfo> _workers = new Dictionary<string, WorkerInfo>();
        private readonly Dictionary<TaskID, TaskInfo> _tasks = new Dictionary<TaskID, TaskInfo>();

        public MetricsActor()
        {
            _logger = Context.GetLogger();

            Receive<AddWorkerNodeMessage>(m => _workers[m.WorkerInfo.ID] = m.WorkerInfo);
            Receive<RemoveWorkerNodeMessage>(m => _workers.Remove(m.WorkerInfo.ID));
            Receive<UpdateWorkerTasksMessage>(m =>
            {
                if (_workers.TryGetValue(m.WorkerID, out var worker))
                {
                    worker.TasksInProgress = m.TaskCount;
                    worker.LastSeen = DateTime.Now;
                }
            });
            Receive<UpdateTaskMessage>(m =>
            {
                RemoveExpiredTasks();
                _tasks[m.TaskInfo.TaskID] = m.TaskInfo;
            });
            Receive<TaskDisconnectedMessage>(m =>
            {
                if (_tasks.TryGetValue(m.TaskID, out var task) && task.EndTime == null)
                {
                    _logger.Debug("task <{taskId}> lost its executor at {time}", m.TaskID, m.DisconnectedTime);
                    task.Status = Facade.Models.Schedule.TaskStatus.Failed;
                    task.EndTime = m.DisconnectedTime.ToUniversalTime();
                    task.ErrorMessage = "The executor of the task was disconnected";
                }
            });

            Receive<QueryTaskMessage>(q => Sender.Tell(new QueryTaskResponseMessage
            {
                QueryID = q.QueryID,
                TaskInfo = q.TaskID != null && _tasks.TryGetValue(q.TaskID, out var task) ? task : null
            }));
            Receive<QueryAllTasksMessage>(q => Sender.Tell(new QueryAllTasksResponseMessage
            {
                QueryID = q.QueryID,
                TaskInfos = _tasks.Values.ToArray()
            }));
            Receive<QueryWorkerMessage>(q => Sender.Tell(new QueryWorkerResponseMessage
            {
                QueryID = q.QueryID,
                WorkerInfo = q.WorkerID != null && _workers.TryGetValue(q.WorkerID, out var worker) ? worker : null
            }));
            Receive<QueryOneTypeWorkerMessage>(q => Sender.Tell(new QueryOneTypeWorkerResponseMessage
            {
                QueryID = q.QueryID,
                WorkerInfos = _workers.Values.Where(w => w.Specializations != null && w.Specializations.Contains(q.Requirement)).ToArray()
            }));
            Receive<QueryAllWorkersMessage>(q => Sender.Tell(new QueryAllWorkerResponseMessage
            {
                QueryID = q.QueryID,
                WorkerInfos = _workers.Values.ToArray()
            }));
        }

        private void RemoveExpiredTasks()
        {
            var limit = DateTime.UtcNow - FinishedTaskRetention;
            foreach (var id in _tasks.Where(p => p.Value.EndTime < limit).Select(p => p.Key).ToArray())
                _tasks.Remove(id);
        }

        public static Props Props() => Akka.Actor.Props.Create(() => new MetricsActor());

        #region Messages

        public interface IQueryMetricsMessage
        {
            string QueryID { get; }
        }

        public interface IQueryMetricsResponseMessage
        {
            string QueryID { get; }
        }

        public interface IModifyMetricsMessage
        {
        }

        public class QueryTaskMessage : IQueryMetricsMessage
        {
            public string QueryID { get; set; }
            public TaskID TaskID { get; set; }
        }

        public class QueryTaskResponseMessage : IQueryMetricsResponseMessage
        {
            public string QueryID { get; set; }
            public TaskInfo TaskInfo { get; set; }
        }

        public class QueryAllTasksMessage : IQueryMetricsMessage
        {
            public string QueryID { get; set; }
        }

        public class QueryAllTasksResponseMessage : IQueryMetricsResponseMessage
        {
            public string QueryID { get; set; }
            public TaskInfo[] TaskInfos { get; set; }
        }

        public class QueryWorkerMessage : IQueryMetricsMessage
        {
            public string QueryID { get; set; }
            public string WorkerID { get; set; }
        }

        public class QueryWorkerResponseMessage : IQueryMetricsResponseMessage
        {
            public string QueryID { get; set; }
            public WorkerInfo WorkerInfo { get; set; }
        }

        public class QueryOneTypeWorkerMessage : IQueryMetricsMessage
        {
            public string QueryID { get; set; }
            public string Requirement { get; set; }
        }

        public class QueryOneTypeWorkerResponseMessage : IQueryMetricsResponseMessage
        {
            public string QueryID { get; set; }
            public WorkerInfo[] WorkerInfos { get; set; }
        }

        public class QueryAllWorkersMessage : IQueryMetricsMessage
        {
            public string QueryID { get; set; }
        }

        public class QueryAllWorkerResponseMessage : IQueryMetricsResponseMessage
        {
            public string QueryID { get; set; }
            public WorkerInfo[] WorkerInfos { get; set; }
        }

        public class AddWorkerNodeMessage : IModifyMetricsMessage
        {
            public WorkerInfo WorkerInfo { get; set; }
        }

        public class RemoveWorkerNodeMessage : IModifyMetricsMessage
        {
            public WorkerInfo WorkerInfo { get; set; }
        }

        public class UpdateWorkerTasksMessage : IModifyMetricsMessage
        {
            public string WorkerID { get; set; }
            public int TaskCount { get; set; }
        }

        public class UpdateTaskMessage : IModifyMetricsMessage
        {
            public TaskInfo TaskInfo { get; set; }
        }

        public class TaskDisconnectedMessage : IModifyMetricsMessage
        {
            public TaskID TaskID { get; set; }
            public DateTime DisconnectedTime { get; set; }
        }

        #endregion
    }
}
