/*
 * Immutable reference to a worker job result; a null result id throws, and StatusCode defaults to
 * OK regardless of the success flag.
 */
using System;
using System.Net;

namespace Grapecity.Enterprise.Server.Services
{
    public class WorkerJobResultRef
    {
        public string ResultId { get; }
        public bool IsSuccessfulResult { get; }

        public WorkerJobResultRef(string resultId, bool isSuccessfulResult, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            ResultId = resultId ?? throw new ArgumentNullException(nameof(resultId));
            IsSuccessfulResult = isSuccessfulResult;
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
