/*
 * Runs an async procedure over a set of parameters with bounded concurrency and gathers every
 * result. The constructor copies the parameters into a shared ConcurrentQueue. RunAsync starts
 * capacity workers, each of which repeatedly dequeues the next parameter and awaits the procedure
 * until the queue is empty. The per-worker result lists are then concatenated.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider
{
    public class TasksThrottle<ParamType, ResultType>
    {
        private const int DefaultCapacity = 4;

        private readonly int _capacity;
        private readonly ConcurrentQueue<ParamType> _parameters;
        private readonly Func<ParamType, Task<ResultType>> _procedure;

        public TasksThrottle(
            IEnumerable<ParamType> parameters,
            Func<ParamType, Task<ResultType>> proceduer,
            int capacity
            )
        {
            // A zero or negative capacity falls back to 4 workers.
            _capacity = capacity > 0 ? capacity : DefaultCapacity;
            _parameters = new ConcurrentQueue<ParamType>(parameters);
            _procedure = proceduer;
        }

        public async Task<IEnumerable<ResultType>> RunAsync()
        {
            var tasks = new List<Task<IEnumerable<ResultType>>>();
            for (var i = 0; i < _capacity; i++)
            {
                tasks.Add(Task.Run(async () =>
                {
                    var results = new List<ResultType>();

                    while (true)
                    {
                        // Once the queue is empty each worker stops, so a second RunAsync on this
                        // instance returns no results.
                        if (_parameters.TryDequeue(out var param) == false)
                        {
                            break;
                        }

                        results.Add(await _procedure(param));
                    }

                    return (IEnumerable<ResultType>)results;
                }));
            }

            var lists = await Task.WhenAll(tasks);

            // Results come out grouped by worker, not in input order.
            return lists.SelectMany(t => t);
        }
    }
}
