/*
 * Implements the client side of the job protocol. GetLRTResponse returns a direct answer as it is.
 * On a 202 it polls the status URI given in Location until the job leaves Running, then fetches
 * /result or /error. VerifyResult can then poll the same URI until the server reports whether
 * sending the result succeeded. Protocol failures surface as the exception types declared here.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.LongRunningTask {

    /// <summary>
    /// LRT operation result.
    /// </summary>
    public class LRTResult {
        /// <summary>
        /// The body is not read here, because every request completes as soon as the headers
        /// arrive.
        /// </summary>
        public HttpResponseMessage Response { get; }
        /// <summary>
        /// The absolute status URI of the server job. It is null when the server answered without
        /// creating a job, and VerifyResult relies on it.
        /// </summary>
        internal Uri JobUri { get; }

        internal LRTResult(HttpResponseMessage response, Uri jobUri) {
            Response = response;
            JobUri = jobUri;
        }
    }

    public class LRTVerificationResult {
        public bool IsCorrect { get; private set; }
        /// <summary>
        /// Null when IsCorrect is true. Otherwise it holds the server's /error response.
        /// </summary>
        public HttpResponseMessage ErrorResponse { get; private set; }

        internal static LRTVerificationResult Correct() {
            return new LRTVerificationResult {
                IsCorrect = true
            };
        }

        internal static LRTVerificationResult WithError(HttpResponseMessage errorResponse) {
            return new LRTVerificationResult {
                IsCorrect = false,
                ErrorResponse = errorResponse
            };
        }
    }

    public class LRTJobCancelledException : Exception {
        public LRTJobCancelledException() : base("Remote LRT job has been cancelled") {
        }
    }

    public class LRTProtocolException : Exception {
        public LRTProtocolException(string message) : base(message) {
        }
    }

    /// <summary>
    /// This derives from LRTProtocolException, so a handler for that type also catches a 404 from a
    /// status request.
    /// </summary>
    public class LRTNotFoundException : LRTProtocolException {
        public LRTNotFoundException() : base("LRT not found") {
        }
    }

    public static class LRTClientImpl {

        /// <summary>
        /// Sends the request to the server and receives the response.
        /// If the server accepts the request for longer processing, it polls for the status until the result is ready.
        /// Then it downloads the result.
        /// </summary>
        /// <param name="client">The client</param>
        /// <param name="requestMessage">The request to send.</param>
        /// <param name="progress">The progress reporting action (currently unused).</param>
        /// <param name="cancellationToken">The CancellationToken to cancel the local requests.</param>
        /// <returns>The retrieved response.</returns>
        /// <exception cref="LRTJobCancelledException">Thrown when the job has been cancelled by the server or manually.</exception>
        public static async Task<LRTResult> GetLRTResponse(HttpClient client, HttpRequestMessage requestMessage, Action<string> progress, CancellationToken cancellationToken) {
            var response = await client.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            // Any status other than 202 is the final answer. A server that answered within its
            // instant timeout still sends LRTStatusLocation, and that header is what later lets
            // VerifyResult run.
            if(response.StatusCode != HttpStatusCode.Accepted) {
                // The header value is relative, so it is resolved against the request URI.
                return response.Headers.TryGetValues("LRTStatusLocation", out var values)
                    ? new LRTResult(response, new Uri(requestMessage.RequestUri, values.First()))
                    : new LRTResult(response, null);
            }

            var jobUri = new Uri(requestMessage.RequestUri, response.Headers.Location);
            response.Dispose();

            LRTStatusPayload statusPayload;
            // The client adds no delay between polls. The server holds each status request for at
            // least 350 ms and up to the job's poll interval, and answers sooner if the job
            // finishes or reports urgent progress.
            do {
                statusPayload = await GetStatus(client, jobUri, cancellationToken);
            } while(statusPayload.Status == LRTJobStatus.Running);

            HttpResponseMessage resultResponse;
            switch(statusPayload.Status) {
                case LRTJobStatus.ResultReady:
                    resultResponse = await GetResult(client, jobUri, true, cancellationToken);
                    break;
                case LRTJobStatus.JobFailed:
                    // A failed job's /error response is returned like a result instead of being
                    // thrown, so the caller tells the two apart by the response's status code.
                    resultResponse = await GetResult(client, jobUri, false, cancellationToken);
                    break;
                case LRTJobStatus.Cancelled:
                    throw new LRTJobCancelledException();
                default:
                    throw new InvalidOperationException($"Unexpected remote job state: {statusPayload.Status}");
            }

            return new LRTResult(resultResponse, jobUri);
        }

        private static async Task<LRTStatusPayload> GetStatus(HttpClient client, Uri jobUri, CancellationToken cancellationToken) {
            var statusRequest = new HttpRequestMessage(HttpMethod.Get, jobUri);
            var statusResponse = await client.SendAsync(statusRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            // A 404 means the key is unknown or the server has already disposed the job.
            if(!statusResponse.IsSuccessStatusCode) {
                throw statusResponse.StatusCode == HttpStatusCode.NotFound
                    ? (Exception)new LRTNotFoundException()
                    : new LRTProtocolException($"Failed to read LRT status, code {statusResponse.StatusCode}");
            }

            var json = await statusResponse.Content.ReadAsStringAsync();
            statusResponse.Dispose();

            return JsonConvert.DeserializeObject<LRTStatusPayload>(json);
        }

        private static async Task<HttpResponseMessage> GetResult(HttpClient client, Uri jobUri, bool trueResultFalseError, CancellationToken cancellationToken) {
            var resultRequest = new HttpRequestMessage(HttpMethod.Get, new Uri(jobUri.ToString().TrimEnd('/') + "/" + (trueResultFalseError ? "result" : "error")));
            var resultResponse = await client.SendAsync(resultRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            return resultResponse;
        }

        public static async Task<LRTVerificationResult> VerifyResult(HttpClient client, LRTResult result, CancellationToken cancellationToken) {
            if(result.JobUri == null) {
                //no LRT was performed
                return LRTVerificationResult.Correct();
            }

            LRTStatusPayload statusPayload;
            // This waits while the server is still sending the result that was read through
            // LRTResult.Response.
            do {
                statusPayload = await GetStatus(client, result.JobUri, cancellationToken);
            } while(statusPayload.Status == LRTJobStatus.TransmittingResult);

            switch(statusPayload.Status) {
                case LRTJobStatus.ResultTransmitted:
                    return LRTVerificationResult.Correct();
                case LRTJobStatus.ResultTransmissionFailed:
                    return LRTVerificationResult.WithError(await GetResult(client, result.JobUri, false, cancellationToken));
                default:
                    throw new InvalidOperationException($"Unexpected remote job state: {statusPayload.Status}");
            }
        }
    }
}
