/*
 * Serves the job endpoints under /api/job/{key}, including the /result and /error sub-paths, and
 * passes every other request to the next middleware. Each request looks up the key in the shared
 * JobStoreService, and that lookup also pushes back the job's disposal deadline. A GET can return
 * the job's JSON status after an optional wait, its result or its error. A DELETE cancels the job.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.LongRunningTask {

    public enum LRTJobStatus {
        Running,
        JobFailed,
        Cancelled,
        ResultReady,
        TransmittingResult,
        ResultTransmitted,
        ResultTransmissionFailed
    }

    public struct LRTStatusPayload {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public LRTJobStatus Status { get; set; }
        public string ProgressMessage { get; set; }
    }

    internal class JobStatusMiddleware {

        private readonly RequestDelegate _next;
        /// <summary>
        /// Group 1 is the job key, group 2 is an optional 'result' or 'error' suffix, and group 4
        /// is the awaitMs value. For '/api/job/abc/result', groups 1 and 2 are 'abc' and 'result'.
        /// For '/api/job/abc?awaitMs=2000', group 4 is '2000'. Any other query string makes the
        /// match fail.
        /// </summary>
        private static readonly Regex _matchEndpointRegex = new Regex(@"\/api\/job\/([^?\/]+)(?:\/(result|error))?(?:\?(awaitMs)=((?:\w|\d)*))?\/?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        public JobStatusMiddleware(RequestDelegate next) {
            _next = next;
        }

        private enum RequestEndpoint {
            Result, Cancel, Status, Error
        }
        public async Task InvokeAsync(HttpContext context, IJobStore jobStore) {
            JobStoreService concreteRegistry = jobStore as JobStoreService;

            var regexMatch = _matchEndpointRegex.Match(context.Request.Path + context.Request.QueryString);
            if(!regexMatch.Success) {
                await _next.Invoke(context);
                return;
            }

            var jobKey = regexMatch.Groups[1].Value;
            // A suffix only counts on GET, and any other GET is a status request. DELETE cancels
            // whatever the suffix is, so 'DELETE /api/job/abc/result' also cancels the job.
            RequestEndpoint? endpoint =
                regexMatch.Groups[2].Success && regexMatch.Groups[2].Value == "result" && context.Request.Method == HttpMethods.Get ? RequestEndpoint.Result :
                regexMatch.Groups[2].Success && regexMatch.Groups[2].Value == "error" && context.Request.Method == HttpMethods.Get ? RequestEndpoint.Error :
                context.Request.Method == HttpMethods.Get ? RequestEndpoint.Status :
                context.Request.Method == HttpMethods.Delete ? RequestEndpoint.Cancel : null;

            if(endpoint == null) {
                await _next.Invoke(context);
                return;
            }

            // An unknown or already disposed key returns null, which leads to a bare 404 with no
            // body.
            UserJob job = concreteRegistry.PeekJob(jobKey);

            if(job == null) {
                context.Response.StatusCode = 404;
                return;
            }

            switch(endpoint.Value) {
                case RequestEndpoint.Status:
                    // If awaitMs is missing or not a number, as in 'awaitMs=' or 'awaitMs=abc',
                    // the period stays null and the job's poll interval is used instead.
                    TimeSpan? awaitPeriod = regexMatch.Groups[4].Success && int.TryParse(regexMatch.Groups[4].Value, out var i)
                        ? TimeSpan.FromMilliseconds(i) : null;
                    await ProtocolResponseCreators.WaitTimePeriod(job, awaitPeriod);
                    await ProtocolResponseCreators.WriteJobStatus(context.Response, job);
                    break;

                case RequestEndpoint.Result:
                    // The result is only sent from ResultReady. Sending moves the job to
                    // TransmittingResult, so any later result request gets a 404.
                    if(job.Status == LRTJobStatus.ResultReady) {
                        try {
                            await job.WriteResultToResponse(context.Response);
                        } catch (Exception ex) {
                            // WriteResultToResponse absorbs other send failures as
                            // ResultTransmissionFailed. Only its state check or a rethrown
                            // cancellation reaches this handler.
                            context.Response.StatusCode = 400;
                            context.Response.ContentType = "application/json";
#pragma warning disable CA1031 // Do not catch general exception types
                            await context.Response.WriteAsync(ex.Message);
#pragma warning restore CA1031 // Do not catch general exception types
                        }
                    } else {
                        context.Response.StatusCode = 404;
                    }
                    break;

                case RequestEndpoint.Error:
                    if(job.Status == LRTJobStatus.JobFailed || job.Status == LRTJobStatus.ResultTransmissionFailed) {
                        try {
                            await job.WriteErrorToResponse(context.Response);
                        } catch(Exception ex) {
                            context.Response.StatusCode = 500;
#pragma warning disable CA1031 // Do not catch general exception types
                            await context.Response.WriteAsync(ex.Message);
#pragma warning restore CA1031 // Do not catch general exception types
                        }
                    } else {
                        context.Response.StatusCode = 404;
                    }
                    break;

                case RequestEndpoint.Cancel:
                    // This only signals the job's token, and the reply is 200 in every state.
                    job.CancelIfRunning();
                    context.Response.StatusCode = 200;
                    break;
                default:
                    throw new InvalidOperationException("Unexpected case.");
            }
        }
    }
}
