/*
 * Writes the server side of the protocol. This covers the first reply to a job request, which is
 * either the instant result or a 202 pointing at /api/job/{id}. It also covers the JSON status
 * body, and the bounded wait that status requests perform before answering.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.LongRunningTask {

    internal static class ProtocolResponseCreators {
        private static readonly TimeSpan MinAwaitDelay = TimeSpan.FromMilliseconds(350);
        private static readonly TimeSpan ResponseDelay = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan DefaultExecutionLimit = TimeSpan.FromSeconds(30);

        private static string SerializeCamelCase(object o) {
            var settings = new JsonSerializerSettings {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            settings.Converters.Add(new StringEnumConverter());
            var responseStr = JsonConvert.SerializeObject(o, settings);
            return responseStr;
        }

        public enum AwaitingResult {
            JobFinished,
            PeriodFinished,
        }
        public static async Task<AwaitingResult> WaitTimePeriod(UserJob job, TimeSpan? awaitPeriod) {
            // The wait is the explicit period, or else PollInterval, or else 5 seconds, and
            // anything under 350 ms is raised to 350 ms. For example, awaitMs=100 waits 350 ms.
            var interval = awaitPeriod ?? job.Settings.PollInterval ?? ResponseDelay;
            if(interval<MinAwaitDelay) {
                interval = MinAwaitDelay;
            }
            // While a result is being sent, this is the sending task. Completed, failed and
            // cancelled jobs all count as JobFinished.
            var task = job.AwaitCurrentJobProcess;
            // Progress reported with runImmediately cancels the wait token and ends the delay
            // early. WhenAny returns the cancelled delay without throwing.
            await Task.WhenAny(task, Task.Delay(interval,job.CancelWaitResponse));
            return task.IsCompleted ? AwaitingResult.JobFinished : AwaitingResult.PeriodFinished;
        }

        public static async Task RespondOrQueue(this HttpResponse response, UserJob job, JobStoreService jobStore) {
            if(job == null) {
                throw new ArgumentNullException(nameof(job));
            }

            // The job is registered first, so the status URI already resolves when any reply
            // leaves.
            jobStore.Register(job);

            if (!job.Settings.InstantResponseTimeout.HasValue) {
                RedirectToStatus(response, job);
                return;
            }

            var final = await WaitTimePeriod(job, job.Settings.InstantResponseTimeout.Value);

            // A job that fails in time still gets a 202, so the client learns the outcome from the
            // status and /error endpoints.
            if (final == AwaitingResult.JobFinished && job.Status == LRTJobStatus.ResultReady) {
                await WriteInstantResponse(response, job);
            } else {
                RedirectToStatus(response, job);
            }
        }

        private static Uri GetJobStatusUri(UserJob job) {
            return new Uri($"/api/job/{job.Id}", UriKind.Relative);
        }

        private static async Task WriteInstantResponse(this HttpResponse response, UserJob job) {
            response.Headers.Add("LRTStatusLocation", GetJobStatusUri(job).ToString());
            await job.WriteResultToResponse(response);
        }

        private static void RedirectToStatus(this HttpResponse response, UserJob job) {
            response.StatusCode = 202;
            response.Headers.Add("Location", GetJobStatusUri(job).ToString());
        }

        public static async Task WriteJobStatus(this HttpResponse response, UserJob job) {
            response.StatusCode = 200;
            // no-cache keeps intermediaries from replaying an old status to a polling client.
            response.Headers.Add("Cache-Control", "no-cache");
            response.ContentType = "application/json";
            await response.WriteAsync(SerializeCamelCase(new LRTStatusPayload {
                Status = job.Status,
                ProgressMessage = job.LastProgressMessage
            }));
        }
    }
}
