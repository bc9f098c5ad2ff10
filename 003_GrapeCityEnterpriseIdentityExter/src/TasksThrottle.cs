/*
 * Runs an async procedure over many inputs with at most a fixed number of calls in flight. That
 * many workers share one queue, and each takes an input and awaits the procedure before taking the
 * next. Results are joined per worker, so their order need not follow the input order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    public class TasksThrottle<ParamType, ResultType>
    {
        private const int DefaultCapacity = 4;
        private readonly int _capacity;
        private readonly ConcurrentQueue<ParamType> _parameters;
        private readonly Func<ParamType, Task<ResultType>> _procedure;

        public TasksThrottle(IEnumerable<ParamType> parameters, Func<ParamType, Task<ResultType>> proceduer, int capacity)
        {
            // Zero or negative capacity falls back to 4 workers.
            _capacity = capacity > 0 ? capacity : DefaultCapacity;
            _parameters = new ConcurrentQueue<ParamType>(parameters);
            _procedure = proceduer;
        }

        public async Task<IEnumerable<ResultType>> RunAsync()
        {
            var tasks = new List<Task<IEnumerable<ResultType>>>();
            for (var i = 0; i < _capacity; i++)
            {
                tasks.Add(Task.Run<IEnumerable<ResultType>>(async () =>
                    {
                        var results = new List<ResultType>();
                        // TryDequeue never gives one input to two workers, and a worker stops once
                        // the queue is empty.
                        while (_parameters.TryDequeue(out var parameter))
                        {
                            results.Add(await _procedure.Invoke(parameter));
                        }
                        return results;
                    }
                ));
            }

            // If any call fails, that worker's task faults, and awaiting WhenAll rethrows the
            // exception.
            var completedResult = await Task.WhenAll(tasks);
            return completedResult.SelectMany(t => t);
        }
    }
}
