/*
 * Runs a job on a worker that meets the requirements, waiting for one from the registry's queue
 * and picking again when the job fails and shouldRetry allows it. The chosen worker's task count
 * is raised for the length of each attempt.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services.WorkerExecution
{
    internal static class WorkerRetryImpl
    {
        static readonly int _defaultRetryCount = 2;

        public static async Task<T> RunWithRetry<T>(
            IEnumerable<string> requirements,
            Func<int, WorkerInfo, CancellationToken, Task<T>> createJob,
            Func<Exception, int, bool> shouldRetry,
            CancellationToken cancellationToken,
            IWorkerRegistry registry,
            ILogger logger)
        {
            var tryCount = 0;
            Exception wrappedException = null;
            var workerQueue = registry.StartWorkerQueue(requirements);
            do
            {
                var workerUri = await workerQueue.WaitNextWorker(cancellationToken, null);
                if (workerUri == null)
                {
                    logger.LogCritical("No workers available to fulfill request (requires: {0})", string.Join(", ", requirements));
                    throw new NoWorkersException();
                }

                // The count is lowered on both the success and the failure path; a cancelled wait
                // throws before this line, so it then changes nothing.
                registry.UpdateWorkerTaskCount(workerUri, 1);

                try
                {
                    var result = await createJob(tryCount, workerUri, cancellationToken);
                    registry.UpdateWorkerTaskCount(workerUri, -1);

                    return result;
                }
                catch (Exception ex)
                {
                    registry.UpdateWorkerTaskCount(workerUri, -1);
                    wrappedException = ex;

                    // shouldRetry gets the zero-based attempt number; false rethrows the job's own
                    // exception.
                    if (!shouldRetry(ex, tryCount))
                        throw;
                }
            } while (tryCount++ < _defaultRetryCount);

            // At most three attempts, with tryCount 0, 1 and 2: after the third failure the check
            // 2 < 2 fails with tryCount left at 3, which is reported; wrappedException is set,
            // because the loop ends only after a caught exception.
            throw new RunOutOfRetries(tryCount, wrappedException);
        }
    }

    public class NoWorkersException : Exception
    {
    }

    public class RunOutOfRetries : Exception
    {
        public int TryCount { get; }
        public Exception LastException { get; }

        public RunOutOfRetries(int tryCount, Exception lastException)
            : base(lastException.Message)
        {
            TryCount = tryCount;
            LastException = lastException;
        }
    }
}
