using System;
using System.Threading;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;

namespace Grapecity.Enterprise.Scheduler.Schedule.Actors
{
    /// <summary>
    /// Turns an exception thrown while running a task into its response: a cancellation asked for
    /// through the token becomes a cancelled response, anything else a failed one.
    /// </summary>
    internal static class FailureProcessor
    {
        public static TaskResponseMessage HandleFailure(Exception ex, TaskRequestMessage request, CancellationToken token)
        {
            if (ex is OperationCanceledException && token.IsCancellationRequested)
                return request.CreateCancelResponse();

            var error = ex is AggregateException aggregate ? aggregate.GetBaseException() : ex;
            return request.CreateFailResponse(new TaskError
            {
                Message = error.Message,
                Exception = error.ToString()
            });
        }
    }
}
