namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Exceptions
{
    using System;
    using WorkerExceptionDTO = ReportingPayloads.Worker.Payloads.Exceptions.ReportingWorkerExceptionDTO;

    /// <summary>
    /// Base exception thrown by reporting plugin.
    /// </summary>
    public abstract class ReportingPluginException : Exception
    {
        /// <summary>
        /// Error code/combination
        /// Child classes should overwrite this property to create complete error code combination.
        /// </summary>
        /// <example><see cref="Grapecity.Enterprise.ReportingPayloads.Plugin.Exceptions.ReportingPluginException"/>.<see cref="Grapecity.Enterprise.ReportingPayloads.Plugin.Exceptions.ReportingPluginException.ErrorCodeCombination"/> returns "reporting_plugin".</example>
        public virtual string ErrorCodeCombination => "reporting_plugin";

        /// <summary>
        /// Gets exception body returned by reporting worker.
        /// </summary>
        public WorkerExceptionDTO WorkerExceptionDTO { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportingPluginException"/> class.
        /// </summary>
        public ReportingPluginException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportingPluginException"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ReportingPluginException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportingPluginException"/> class.
        /// </summary>
        /// <param name="message">Short exception message</param>
        /// <param name="inner">Inner exception with further details</param>
        public ReportingPluginException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Exception indicating unknown worker problem.
    /// </summary>
    public class UnknownException : ReportingPluginException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".unknown";

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownException"/> class.
        /// </summary>
        /// <param name="inner">Inner exception with further details</param>
        public UnknownException(Exception inner) : base("An unknown error occurred during task execution", inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownException"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="inner">Inner exception with further details</param>
        public UnknownException(string message, Exception inner) : base(message, inner)
        {
            // Only this two-argument constructor fills a DTO; the single-argument one leaves
            // WorkerExceptionDTO null. ErrorCode here is empty, so
            // ReportingPluginExceptionDTO.ToString takes its unknown branch only through the
            // plugin code reporting_plugin.unknown.
            WorkerExceptionDTO = new WorkerExceptionDTO() { Message = Message, ErrorCode = "" };
        }
    }

    /// <summary>
    /// Exception indicating worker is unable to access resources the user requested
    /// </summary>
    public class DataNotFoundException : ReportingPluginException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".data_not_found";

        /// <summary>
        /// Initializes a new instance of the <see cref="DataNotFoundException"/> class. 
        /// </summary>
        /// <param name="inner">Inner exception with further details</param>
        public DataNotFoundException(Exception inner) : base("An error occurred during task execution", inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataNotFoundException"/> class. 
        /// </summary>
        /// <param name="messagee">Messagee</param>
        /// <param name="inner">Inner exception with further details</param>
        public DataNotFoundException(string messagee, Exception inner) : base(messagee, inner)
        {
            // This mirrors UnknownException: only the constructor taking a message fills a DTO,
            // with an empty ErrorCode and no InnerMessage. MessageParameters stays null here, so
            // readers of the DTO must allow a null array.
            WorkerExceptionDTO = new WorkerExceptionDTO() { Message = Message, ErrorCode = "" };
        }
    }

    /// <summary>
    /// Exception thrown by worker while work on LRT.
    /// </summary>
    public class LRTException : ReportingPluginException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".lrt";

        /// <summary>
        /// Initializes a new instance of the <see cref="LRTException"/> class.
        /// </summary>
        /// <param name="inner">Inner exception with further details</param>
        /// <param name="errorCode">error code</param>
        public LRTException(Exception inner, string errorCode = "") : base(inner.Message, inner)
        {
            // InnerMessage and StackTrace come from inner's own inner exception, one level deeper
            // than ReportingWorkerExceptionDTO looks. Missing values become empty strings rather
            // than null, and MessageParameters is an empty array. A call passing only inner binds
            // to the one-parameter constructor below, because C# prefers the overload with no
            // omitted optional arguments. Pass errorCode explicitly to get a DTO.
            WorkerExceptionDTO = new WorkerExceptionDTO()
            {
                InnerMessage = inner.InnerException?.Message ?? "",
                StackTrace = inner.InnerException?.StackTrace ?? "",
                MessageParameters = new string[] { },
                Message = Message,
                ErrorCode = errorCode
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LRTException"/> class.
        /// </summary>
        /// <param name="inner">Inner exception with further details</param>
        public LRTException(Exception inner) : base("An LRT exception occurred in reporting plugin", inner)
        {
        }

    }

    /// <summary>
    /// Exception thrown if a request to reporting worker returns HTTP status higher than 500
    /// </summary>
    public class BadWorkerResponseException : ReportingPluginException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".bad_response";

        /// <summary>
        /// Initializes a new instance of the <see cref="BadWorkerResponseException"/> class.
        /// </summary>
        /// <param name="workerExceptionDTO">Worker exception DTO</param>
        public BadWorkerResponseException(WorkerExceptionDTO workerExceptionDTO) : base("Worker responded with error")
        {
            // The worker's DTO is kept as received and may be null. The message is fixed, and no
            // inner exception is set.
            this.WorkerExceptionDTO = workerExceptionDTO;
        }
    }

    /// <summary>
    /// Exception thrown while streaming response from worker fails
    /// </summary>
    public class WorkerStreamingException : ReportingPluginException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".streaming";

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkerStreamingException"/> class.
        /// </summary>
        /// <param name="inner">Inner exception with further details</param>
        public WorkerStreamingException(Exception inner) : base("An error occurred during streaming from worker", inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkerStreamingException"/> class.
        /// </summary>
        /// <param name="workerExceptionDTO">Worker exception DTO</param>
        public WorkerStreamingException(WorkerExceptionDTO workerExceptionDTO) : base("An error occurred during streaming from worker")
        {
            // Of the two constructors, only this one keeps a worker DTO; the one taking an inner
            // exception leaves it null.
            this.WorkerExceptionDTO = workerExceptionDTO;
        }

    }

    /// <summary>
    /// Exception indicating error while checking JWT signature
    /// </summary>
    public class WorkerResponseVerificationException : ReportingPluginException
    {
        /// <inheritdoc/>
        public override string ErrorCodeCombination => base.ErrorCodeCombination + ".response_verification";

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkerResponseVerificationException"/> class.
        /// </summary>
        /// <param name="workerExceptionDTO">Worker exception DTO</param>
        public WorkerResponseVerificationException(WorkerExceptionDTO workerExceptionDTO)
        {
            // The parameterless base constructor runs, so Message is the runtime's default
            // exception text. This DTO is the only detail carried.
            this.WorkerExceptionDTO = workerExceptionDTO;
        }
    }
}
