/*
 * Keeps a job queue's state in a shared distributed cache so all server instances see the same
 * jobs. All of the state is one JSON document holding the active jobs, keyed by id, and a capped
 * queue of finished jobs. Each change reads the document, edits it and writes it back while
 * holding one cache lock, so writers are serialized. JobStarting creates an entry, the status
 * methods update it, JobFinished moves it to the finished queue, and GetStats reads both lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Grapecity.Enterprise.Server.Services.WorkerExecution;
using Microsoft.Extensions.Caching.Distributed;
using JobInfo = Grapecity.Enterprise.Server.Services.QueueMonitorService.JobInfo;

namespace Grapecity.Enterprise.Server.Services
{
  internal class DistributedQueueMonitorService : IQueueMonitorService
  {
    private readonly IDistributedCacheLock _lock;
    private readonly IFennetixDistributedCacheService _cache;
    /// <summary>
    /// Every method takes this same lock name, so all reads and updates of the queue state exclude
    /// each other.
    /// </summary>
    private readonly string _lockPrefix = "distributedLock";
    /// <summary>
    /// This is the cache key of the single JSON document; jobs have no keys of their own.
    /// </summary>
    private readonly string _queueStatePrefix = "distributedQueueState";

    public DistributedQueueMonitorService(IDistributedCacheLock distributedCacheLock, IFennetixDistributedCacheService cache)
    {
      _lock = distributedCacheLock;
      _cache = cache;
    }

    /// <summary>
    /// A missing or empty entry yields a new empty state, so the first JobStarting works on a fresh
    /// cache, and expired state starts over empty.
    /// </summary>
    private QueueState GetQueueState()
    {
      var text = _cache.GetString(_queueStatePrefix);

      if (!string.IsNullOrEmpty(text))
      {
        return JsonSerializer.Deserialize<QueueState>(text);
      }
      else
      {
        return new();
      }
    }

    private void SetQueueState(QueueState queueState)
    {
      var jsonQueueState = JsonSerializer.Serialize(queueState);
      // Each write resets the 30-day absolute expiry, so the state lives as long as job activity
      // keeps touching it.
      _cache.SetString(_queueStatePrefix, jsonQueueState, new DistributedCacheEntryOptions
      {
        AbsoluteExpirationRelativeToNow = System.TimeSpan.FromDays(30)
      });
    }

    /// <summary>
    /// This is the shared read-modify-write path for status changes. An unknown jobId leaves the
    /// jobs unchanged, but the state is still written back, which refreshes its expiry.
    /// </summary>
    private void UpdateState(string jobId, System.Action<JobInfo> action)
    {
      using (_lock.Acquire(_lockPrefix))
      {
        var queueState = GetQueueState();

        if (queueState.Jobs.TryGetValue(jobId, out var job))
        {
          action(job);
        }

        SetQueueState(queueState);
      }
    }

    public void JobCancelled(string jobId)
    {
      UpdateState(jobId, job => job.Status = JobStatus.Cancelled);
    }

    public void JobCompleted(string jobId)
    {
      UpdateState(jobId, job => job.Status = JobStatus.Completed);
    }

    public void JobVerifying(string jobId)
    {
      UpdateState(jobId, job => job.Status = JobStatus.Verifying);
    }

    public void JobVerified(string jobId)
    {
      UpdateState(jobId, job => job.Status = JobStatus.Verified);
    }

    public void JobFailed(string jobId, System.Exception e)
    {
      UpdateState(jobId, (job) =>
      {
        job.Status = JobStatus.Failed;
        job.Error = e.ToString();
      });
    }

    public void JobFinished(string jobId)
    {
      using (_lock.Acquire(_lockPrefix))
      {
        var queueState = GetQueueState();

        // Only a known job is moved; an unknown id causes no write at all.
        if (queueState.Jobs.TryGetValue(jobId, out var job))
        {
          queueState.Jobs.Remove(jobId);
          // Job successfully completed.
          if (job.Status == JobStatus.Completed)
          {
            // Only a Completed job becomes Finished; Failed or Cancelled jobs keep that status in
            // the finished queue.
            job.Status = JobStatus.Finished;
          }
          queueState.CompletedJobs.Enqueue(job);
          // This caps the history. Adding a 129th entry drops the oldest, so the queue keeps the
          // latest 128 finished jobs in finish order.
          if (queueState.CompletedJobs.Count > 128)
          {
            queueState.CompletedJobs.Dequeue();
          }

          SetQueueState(queueState);
        }
      }
    }

    public void JobProgress(string jobId, string message)
    {
      UpdateState(jobId, job => job.Progress = message);
    }

    public void JobStarted(string jobId, WorkerInfo worker)
    {
      UpdateState(jobId, job =>
      {
        job.WorkerUrl = worker.Url.ToString();
        job.Status = JobStatus.Started;
      });
    }

    public void JobStarting(string jobId, WorkerJobDescription jobDescription)
    {
      using (_lock.Acquire(_lockPrefix))
      {
        var queueState = GetQueueState();

        // Add throws ArgumentException for a jobId already present; the using block still releases
        // the lock, and nothing is written.
        queueState.Jobs.Add(jobId, new JobInfo
        {
          TaskUrl = jobDescription.Uri,
          StartTime = System.DateTime.Now,
          Progress = "Selecting worker",
          Status = JobStatus.NotStarted
        });

        SetQueueState(queueState);
      }
    }

    public void ReportError(string v)
    {
    }

    public TaskInfo[] GetStats()
    {
      using (_lock.Acquire(_lockPrefix))
      {
        var queueState = GetQueueState();
        // Active jobs come first, in dictionary order, followed by finished jobs, oldest first.
        return queueState.Jobs.Values.Concat(queueState.CompletedJobs)
          .Select(j => j.ToTaskInfo())
          .ToArray();
      }
    }

    public void JobStarting(string jobId, WorkerJobDescription jobDescription, string jobStoreId)
    {
      using (_lock.Acquire(_lockPrefix))
      {
        var queueState = GetQueueState();
        queueState.Jobs.Add(jobId, new JobInfo
        {
          TaskUrl = jobDescription.Uri,
          StartTime = System.DateTime.Now,
          Initiator = jobDescription.JobCreator,
          Progress = "Selecting worker",
          Status = JobStatus.NotStarted,
          Id = jobDescription.Id,
          JobStoreId = jobStoreId,
          DocumentType = jobDescription.DocumentType,
          DocumentName = jobDescription.DocumentName,
          DocumentId = jobDescription.DocumentId,
          TenantId = jobDescription.TenantId,
          TenantPath = jobDescription.TenantPath,
        });

        SetQueueState(queueState);
      }
    }

    public void JobFailed(string jobId, System.Exception e, string errorCode = null, Dictionary<string, object> errorMessageData = null)
    {
      using (_lock.Acquire(_lockPrefix))
      {
        var queueState = GetQueueState();

        if (queueState.Jobs.TryGetValue(jobId, out var job))
        {
          job.Status = JobStatus.Failed;
          // Only this overload records EndTime; the other status methods leave it untouched.
          job.EndTime = System.DateTime.Now;
          job.ErrorCode = errorCode;
          // With a null exception, Error and Message both become null.
          job.Error = e?.ToString();
          job.Message = e?.Message ?? e?.ToString();
          job.ErrorMessageData = errorMessageData;
        }

        SetQueueState(queueState);
      }
    }

    /// <summary>
    /// This is the shape of the cached JSON; the public setters let System.Text.Json rebuild both
    /// collections when reading.
    /// </summary>
    internal class QueueState
    {
      public IDictionary<string, JobInfo> Jobs { get; set; } = new Dictionary<string, JobInfo>();

      public Queue<JobInfo> CompletedJobs { get; set; } = new Queue<JobInfo>();
    }
  }
}
