/*
 * Immutable record of a dataset task's final status and the exception that went with it, if any.
 */
using System;

namespace Grapecity.Enterprise.Server.Dataset.Tasks
{
    public sealed class DatasetTaskResult
    {
        public DatasetTaskStatus Status { get; }

        public Exception Exception { get; }

        public DatasetTaskResult(DatasetTaskStatus finalStatus, Exception exception)
        {
            this.Status = finalStatus;
            Exception = exception;
        }
    }
}
