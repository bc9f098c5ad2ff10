/*
 * Keeps the progress of cache-mode tasks per session in memory, and each entry expires one minute
 * after it is created or last looked up. A session's info holds one task outcome and a map of
 * entity processes keyed by entity Id. The Record methods change an entity only while its status
 * is unset or Running, so Failed or Successful stays final.
 */
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
	internal class MemoryCacheModeTaskStore : ICacheModeTaskStore
	{
		public ICacheModeTaskInfo CreateAndStore(string sessionId)
		{
			var info = new MemoryCacheModeTaskInfo();
			// Each successful TryGetTaskInfo renews this one-minute lifetime, so callers must poll
			// within that window to keep the entry alive.
			_cache.Add(sessionId, info, TimeSpan.FromMinutes(1));
			return info;
		}

		public bool TryGetTaskInfo(string sessionId, out ICacheModeTaskInfo? taskInfo)
        {
            taskInfo = null;
			if (_cache.TryGetValue(sessionId, out var value))
			{
				_cache.ChangeExpirationPeriodFromNow(sessionId, TimeSpan.FromMinutes(1));
                taskInfo = value;
				return true;
			}
			return false;
		}

		public bool TryRemoveTaskInfo(string sessionId)
		{
			return _cache.Remove(sessionId);
		}

		private class MemoryCacheModeTask : ICacheModeTask
		{
			public bool IsFaulted { get; private set; } = false;
			public bool IsCompleted { get; private set; } = false;
			public Exception? Exception { get; private set; }
			/// <summary>
			/// Failure and success both mark the task completed; LogSuccess also clears any earlier
			/// exception.
			/// </summary>
			public void LogFail(Exception exception)
			{
				IsFaulted = true;
				IsCompleted = true;
				Exception = exception;
			}
			public void LogSuccess()
			{
				IsFaulted = false;
				IsCompleted = true;
				Exception = null;
			}
		}

		private class EntityProcess : IEntityProcess
		{
			public string EntityId { get; set; } = null!;
			public EntityStatus? EntityStatus { get; set; } = null;
			public Progress? Progress { get; set; } = null;
			public Exception? Exception { get; set; } = null;
			public long? RowCount { get; set; } = null;
		}

		private class MemoryCacheModeTaskInfo : ICacheModeTaskInfo
		{
			public IReadOnlyList<IEntityProcess> GetAllEntityProcesses()
			{
				return _cache.Values.ToList();
			}

			public ICacheModeTask GetTask()
			{
				return _task;
			}

			/// <summary>
			/// Registers an entity with no status and no progress; Dictionary.Add throws if the
			/// same entity Id is recorded twice in one session.
			/// </summary>
			public void RecordEntity(string entityId)
			{
				_cache.Add(entityId, new EntityProcess
				{
					EntityId = entityId,
				});
			}

			public void RecordEntityFail(string entityId, Exception exception)
			{
				// An unknown entity Id is ignored, and so is an entity that is already Failed or
				// Successful.
				if (_cache.TryGetValue(entityId, out var process) && process.EntityId == entityId
					&& process.EnsureEntityProcess())
				{
					process.EntityStatus = EntityStatus.Failed;
					process.Exception = exception;
				}
			}

			public void RecordEntityProcess(string entityId, Progress progress)
			{
				if (_cache.TryGetValue(entityId, out var process) && process.EntityId == entityId
					&& process.EnsureEntityProcess())
				{
					process.EntityStatus = EntityStatus.Running;

					// Progress only moves forward: a report lower than the stored value is
					// ignored, while the status still becomes Running.
					if (process.Progress == null || process.Progress.Value < progress)
						process.Progress = progress;
				}
			}

			public void RecordEntitySuccess(string entityId, long rowCount)
			{
				if (_cache.TryGetValue(entityId, out var process) && process.EntityId == entityId
					&& process.EnsureEntityProcess())
				{
					// The row count is recorded only on the transition to Successful; later
					// reports for this entity are ignored.
					process.EntityStatus = EntityStatus.Successful;
					process.RowCount = rowCount;
				}
			}

			private readonly Dictionary<string, EntityProcess> _cache = new Dictionary<string, EntityProcess>();
			private readonly MemoryCacheModeTask _task = new MemoryCacheModeTask();
		}

		private readonly ExpirationDictionary<string, MemoryCacheModeTaskInfo> _cache = new ExpirationDictionary<string, MemoryCacheModeTaskInfo>();
	}
}
