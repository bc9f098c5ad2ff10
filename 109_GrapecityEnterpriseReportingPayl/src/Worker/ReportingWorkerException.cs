namespace Grapecity.Enterprise.ReportingPayloads.Worker
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base exception to be thrown by reporting worker.
    /// </summary>
    public abstract class ReportingWorkerException : Exception
    {
        /// <summary>
        /// Error code/combination
        /// Child classes should overwrite this property to create complete error code combination.
        /// </summary>
        /// <example><see cref="Grapecity.Enterprise.ReportingPayloads.Worker.Rendering.TaskInitStageException"/>.<see cref="Grapecity.Enterprise.ReportingPayloads.Worker.Rendering.TaskInitStageException.ErrorCodeCombination"/> returns "reporting_worker.rendering.task_init".</example>
        public virtual string ErrorCodeCombination => "reporting_worker";
        /// <summary>
        /// Replaceable messages that related to error code.
        /// </summary>
        public List<string> MessageParameters { get; } = new List<string>();
        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="message">
        /// Exception details.
        /// </param>
        public ReportingWorkerException(string message)
            : base(message)
        {
        }

        /// <summary>Constructor for exception thrown at reporting worker.</summary>
        /// <param name="message">
        /// Exception details.
        /// </param>
        /// <param name="inner">
        /// Inner exception.
        /// </param>
        public ReportingWorkerException(string message, Exception inner)
           : base(message, inner)
        {
        }
    }
}
