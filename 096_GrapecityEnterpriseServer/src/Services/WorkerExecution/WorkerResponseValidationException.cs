using System;
using System.Net;

namespace Grapecity.Enterprise.Server.Services.WorkerExecution
{
    /// <summary>
    /// A worker's result did not pass the result verification (WorkerJobService, VerifyResult):
    /// the worker's status code and the error text it returned. Written for the build from the
    /// callers in WorkerJobService.
    /// </summary>
    public class WorkerResponseValidationException : Exception
    {
        public WorkerResponseValidationException(HttpStatusCode statusCode, string validationError)
            : base($"The worker result failed validation ({(int)statusCode} {statusCode}): {validationError}")
        {
            StatusCode = statusCode;
            ValidationError = validationError;
        }

        public HttpStatusCode StatusCode { get; }

        public string ValidationError { get; }
    }
}
