/*
 * Contract for reporting job lifecycle steps to a queue monitor. Every step except ReportError is
 * keyed by job id, covering starting, started, progress, completion, verification, cancellation,
 * failure and finish. GetStats returns a TaskInfo array.
 */
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    public interface IQueueMonitorService
    {
        void ReportError(string v);
        void JobStarting(string jobId, WorkerJobDescription jobDescription, string jobStoreId);
        void JobStarted(string jobId, WorkerExecution.WorkerInfo worker);
        void JobProgress(string jobId, string message);
        void JobCompleted(string jobId);
        void JobVerifying(string jobId);
        void JobVerified(string jobId);
        void JobCancelled(string jobId);
        /// <summary>
        /// errorCode and errorMessageData are optional and default to null.
        /// </summary>
        void JobFailed(string jobId, Exception e, string errorCode = null, Dictionary<string, object> errorMessageData = null);

        void JobFinished(string jobId);
        TaskInfo[] GetStats();
    }
}
