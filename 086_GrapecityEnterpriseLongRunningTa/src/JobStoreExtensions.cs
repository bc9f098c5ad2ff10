using Microsoft.AspNetCore.Http;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.LongRunningTask {
    /// <summary>
    /// Extensions over IJobStore that let a caller start a background job without supplying an
    /// error writer.
    /// </summary>
    public static class JobStoreExtensions {

        /// <summary>
        /// Starts the process in the background and tries to respond with the result.
        /// </summary>
        /// <typeparam name="T">The awaited object type which will be the content of the response.</typeparam>
        /// <param name="jobStore">The job store.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="taskBody">The background task body.</param>
        /// <param name="respondResult">The function to write a successful result into Response.</param>
        /// <param name="response">The Response.</param>
        public static Task RespondOrQueue<T>(this IJobStore jobStore, LRTSettings settings,
            Func<string, CancellationToken, Action<string,bool>, Task<T>> taskBody,
            Func<T, HttpResponse, Task> respondResult, HttpResponse response) {
            // Passes a null error writer, so a failed job's error endpoint falls back to HTTP 400
            // with the exception message as body.
            return jobStore.RespondOrQueue(settings, taskBody, respondResult, null, response);
        }
    }
}
