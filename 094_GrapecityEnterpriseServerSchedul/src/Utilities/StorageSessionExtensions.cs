using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Scheduler.Entities;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Scheduler.Utilities
{
    public static class StorageSessionExtensions
    {
        /// <summary>
        /// Scheduled tasks of the given documents.
        /// </summary>
        public static IEnumerable<ScheduledTaskRef> GetScheduledTasks(this IStorageSession session, IList<string> documentIds)
        {
            return session.Query<ScheduledTaskEntity>()
                .Where(t => documentIds.Contains(t.Value.DocumentId))
                .ToList()
                .Select(t => new ScheduledTaskRef(t.Id, t.Value.DocumentId, t.Value));
        }

        /// <summary>
        /// Recorded runs of the given tasks.
        /// </summary>
        public static IEnumerable<TaskHistoryRef> GetTaskHistories(this IStorageSession session, IList<string> taskIds)
        {
            return session.Query<TaskHistoryEntity>()
                .Where(h => taskIds.Contains(h.Value.TaskId))
                .ToList()
                .Select(h => new TaskHistoryRef(h.Id, h.Value.TaskId, h.Value));
        }
    }

    public class ScheduledTaskRef
    {
        public ScheduledTaskRef(string id, string documentId, ScheduledTaskEntity value)
        {
            Id = id;
            DocumentId = documentId;
            Value = value;
        }

        public string Id { get; }

        public string DocumentId { get; }

        public ScheduledTaskEntity Value { get; }
    }

    public class TaskHistoryRef
    {
        public TaskHistoryRef(string id, string taskId, TaskHistoryEntity value)
        {
            Id = id;
            TaskId = taskId;
            Value = value;
        }

        public string Id { get; }

        public string TaskId { get; }

        public TaskHistoryEntity Value { get; }
    }
}
