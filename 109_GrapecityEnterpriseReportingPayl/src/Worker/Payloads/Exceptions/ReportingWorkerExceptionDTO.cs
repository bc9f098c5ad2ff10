/*
 * Serializable copy of a ReportingWorkerException: its message, parameters, the inner exception's
 * message and trace, and the full dotted error code.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Exceptions
{
    using System;

    /// <summary>
    /// Exception data returned by reporting worker.
    /// </summary>
    public class ReportingWorkerExceptionDTO
    {
        public string Message { get; set; }

        public string[] MessageParameters { get; set; }

        public string InnerMessage { get; set; }

        public string StackTrace { get; set; }

        public string ErrorCode { get; set; }

        public ReportingWorkerExceptionDTO()
        { }

        public ReportingWorkerExceptionDTO(ReportingWorkerException ex)
        {
            this.Message = ex.Message;
            // ToArray takes a snapshot, so parameters added to the exception later are not seen
            // here.
            this.MessageParameters = ex.MessageParameters.ToArray();
            // With no inner exception, InnerMessage and StackTrace stay null. Only the inner
            // exception's trace is kept, not the outer one's.
            this.InnerMessage = ex.InnerException?.Message;
            this.StackTrace = ex.InnerException?.StackTrace;
            this.ErrorCode = ex.ErrorCodeCombination;
        }
    }
}
