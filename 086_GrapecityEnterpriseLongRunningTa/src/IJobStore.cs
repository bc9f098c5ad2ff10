/*
 * Declares a disposable job store contract: a generic method takes a task body, result and error
 * writers and an HttpResponse.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.LongRunningTask
{
    public interface IJobStore : IDisposable
    {
        /// <summary>
        /// T ties the task body's output to respondResult's input.
        /// </summary>
        Task RespondOrQueue<T>(
                LRTSettings settings,
                Func<string, CancellationToken, Action<string, bool>, Task<T>> taskBody,
                Func<T, HttpResponse, Task> respondResult,
                Func<Exception, HttpResponse, Task> respondError,
                HttpResponse response);

        void TryUpdateJobDisposeTime(string jobId);
    }
}
