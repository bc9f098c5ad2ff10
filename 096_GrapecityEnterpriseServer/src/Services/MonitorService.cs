/*
 * Tracks job lifecycles in memory. JobStarting adds an entry keyed by job id, later status calls
 * change it in place through UpdateState, and JobFinished moves it into a bounded queue of recent
 * finished jobs. GetStats returns TaskInfo copies of both active and recent jobs. Status calls
 * made before JobStarting or after JobFinished for an id are ignored, because UpdateState only
 * touches entries still in the active dictionary. Once a job is Cancelled or Failed, later updates
 * are dropped, so a late completion or progress message cannot overwrite that outcome.
 */
using Grapecity.Enterprise.Server.Services.WorkerExecution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Public snapshot of a job returned by GetStats; its fields mirror JobInfo one to one.
    /// </summary>
    public class TaskInfo
    {
        public string WorkerUrl;
        public string TaskUrl;
        public DateTime StartTime;
        public DateTime? EndTime;
        public string Initiator;
        public string Progress;
        public string Error;
        public string ErrorCode;
        public string Message;
        public string Id;
        public string JobStoreId;
        public string DocumentName;
        public string DocumentId;
        public string DocumentType;
        public Dictionary<string, object> ErrorMessageData;
        public string TenantId;
        public string TenantPath;

        /// <summary>
        /// Serialized by Newtonsoft as the enum member name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public JobStatus Status;
    }

    class QueueMonitorService : IQueueMonitorService
    {
        /// <summary>
        /// Mutable per-job record; the lambdas passed to UpdateState write to it in place while it
        /// sits in _jobs.
        /// </summary>
        public class JobInfo
        {
            public string WorkerUrl { get; set; }
            public string TaskUrl { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime? EndTime { get; set; }
            public string Initiator { get; set; }
            public string Progress { get; set; }
            public JobStatus Status { get; set; }
            public string Id { get; set; }
            public string JobStoreId { get; set; }
            public string DocumentName { get; set; }
            public string DocumentId { get; set; }
            public string DocumentType { get; set; }
            public string TenantId { get; set; }
            public string TenantPath { get; set; }
            public string Error { get; set; }
            public string ErrorCode { get; set; }
            public string Message { get; set; }
            public Dictionary<string, object> ErrorMessageData { get; set; }

            /// <summary>
            /// Copies each field into a new TaskInfo; the ErrorMessageData dictionary is passed by
            /// reference, not cloned.
            /// </summary>
            public TaskInfo ToTaskInfo()
            {
                return new TaskInfo()
                {
                    WorkerUrl = WorkerUrl,
                    TaskUrl = TaskUrl,
                    StartTime = StartTime,
                    EndTime = EndTime,
                    Initiator = Initiator,
                    Progress = Progress,
                    Status = Status,
                    Error = Error,
                    Id = Id,
                    JobStoreId = JobStoreId,
                    DocumentId = DocumentId,
                    DocumentName = DocumentName,
                    DocumentType = DocumentType,
                    ErrorCode = ErrorCode,
                    Message = this.Message,
                    ErrorMessageData = ErrorMessageData,
                    TenantId = TenantId,
                    TenantPath = TenantPath,
                };
            }
        }

        /// <summary>
        /// Jobs between JobStarting and JobFinished, keyed by job id.
        /// </summary>
        readonly ConcurrentDictionary<string, JobInfo> _jobs = new ConcurrentDictionary<string, JobInfo>();
        /// <summary>
        /// Recently finished jobs, created with a capacity of 128; filled only by JobFinished.
        /// </summary>
        readonly ConcurrentCircularQueue<JobInfo> _completedJobs = new ConcurrentCircularQueue<JobInfo>(capacity: 128);

        private void UpdateState(string jobId, Action<JobInfo> action)
        {
            if (_jobs.TryGetValue(jobId, out JobInfo job))
            {
                // Cancelled and Failed are treated as final: for example, JobCompleted after
                // JobFailed leaves Status at Failed.
                if (JobStatus.Cancelled.Equals(job.Status) || JobStatus.Failed.Equals(job.Status))
                    return;

                action(job);
            }
        }

        public void JobCancelled(string jobId)
        {
            UpdateState(jobId, job =>
            {
                job.Status = JobStatus.Cancelled;
                job.EndTime = DateTime.Now;
                // Overwrites whatever progress text the job last reported.
                job.Progress = "Canceled";
                job.ErrorCode = ErrorCodeConst.TaskCanceled;
                job.Error = "Task was canceled by administrator.";
                job.Message = "Task was canceled by administrator.";
            });
        }

        public void JobCompleted(string jobId)
        {
            UpdateState(jobId, job =>
            {
                job.Status = JobStatus.Completed;
                job.EndTime = DateTime.Now;
            });
        }

        public void JobVerifying(string jobId)
        {
            UpdateState(jobId, job =>
            {
                job.Status = JobStatus.Verifying;
            });
        }

        public void JobVerified(string jobId)
        {
            UpdateState(jobId, job =>
            {
                job.Status = JobStatus.Verified;
            });
        }

        public void JobFailed(string jobId, Exception e, string errorCode = null, Dictionary<string, object> errorMessageData = null)
        {
            UpdateState(jobId, job =>
            {
                job.Status = JobStatus.Failed;
                job.EndTime = DateTime.Now;
                job.ErrorCode = errorCode;
                job.Error = e?.ToString();
                // Message prefers the exception's Message and falls back to ToString; with a null
                // exception, both Error and Message become null.
                job.Message = e?.Message ?? e?.ToString();
                job.ErrorMessageData = errorMessageData;
            });
        }

        public void JobFinished(string jobId)
        {
            // TryRemove makes a repeated JobFinished for the same id a no-op.
            if (_jobs.TryRemove(jobId, out JobInfo job))
            {
                // Only Completed is promoted to Finished; Failed, Cancelled or any other status is
                // kept as-is in the history.
                if (job.Status == JobStatus.Completed)
                    job.Status = JobStatus.Finished;
                _completedJobs.TryAppend(job, true);
            }
        }

        public void JobProgress(string jobId, string message)
        {
            UpdateState(jobId, job =>
            {
                job.Progress = message;
            });
        }

        public void JobStarted(string jobId, WorkerInfo worker)
        {
            UpdateState(jobId, job =>
            {
                // Records which worker runs the job; a null worker or Url would throw here, inside
                // the update lambda.
                job.WorkerUrl = worker.Url.ToString();
                job.Status = JobStatus.Started;
            });
        }

        public void JobStarting(string jobId, WorkerJobDescription jobDescription, string jobStoreId)
        {
            // TryAdd keeps the first entry if the id is already present, so a duplicate
            // JobStarting is ignored.
            _jobs.TryAdd(jobId, new JobInfo()
            {
                TaskUrl = jobDescription.Uri,
                StartTime = DateTime.Now,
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
        }

        public void ReportError(string v)
        {
        }

        public TaskInfo[] GetStats()
        {
            // Active jobs come first, then finished ones. JobFinished removes a job before
            // appending it, so a job sits in only one collection at a time.
            return _jobs.Values.Concat(_completedJobs).Select(j => j.ToTaskInfo()).ToArray();
        }
    }
}
