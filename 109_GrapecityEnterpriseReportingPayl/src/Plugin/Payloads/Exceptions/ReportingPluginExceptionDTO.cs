/*
 * Flattens a ReportingPluginException into serializable fields and turns them back into a one-line
 * text in ToString.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Exceptions
{
    using Plugin.Exceptions;
    using Worker.Payloads.Exceptions;
    using WorkerExceptionDTO = ReportingPayloads.Worker.Payloads.Exceptions.ReportingWorkerExceptionDTO;

    /// <summary>
    /// Base exception DTO thrown by reporting plugin.
    /// </summary>
    public class ReportingPluginExceptionDTO
    {
        public string Message { get; set; }

        public WorkerExceptionDTO WorkerException { get; set; }

        public string ErrorCode { get; set; }

        public ReportingPluginExceptionDTO() { }

        /// <summary>
        /// ex must not be null. ErrorCode gets the full dotted code, e.g.
        /// "reporting_plugin.unknown" for UnknownException.
        /// </summary>
        public ReportingPluginExceptionDTO(ReportingPluginException ex)
        {
            this.Message = ex.Message;
            this.WorkerException = ex.WorkerExceptionDTO;
            this.ErrorCode = ex.ErrorCodeCombination;
        }

        /// <summary>
        /// returns a clear string to Scheduling plugin and it stores it.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string result = this.Message ?? "";
            // With no worker details, the result is just Message, or "" when Message is null.
            if (this.WorkerException != null)
            {
                result = result + " - " + this.WorkerException.Message;
                // ErrorCode is checked first; only if it doesn't end in "unknown" is the worker's
                // ErrorCode checked, so whichever is reached must be non-null. Example: Message
                // "A", worker message "B", inner message "C" and an unknown code give "A - B (C)".
                if (this.ErrorCode.EndsWith("unknown") || this.WorkerException.ErrorCode.EndsWith("unknown"))
                {
                    result = result + " (" + this.WorkerException.InnerMessage + ")";
                }
            }
            return result;
        }
    }
}
