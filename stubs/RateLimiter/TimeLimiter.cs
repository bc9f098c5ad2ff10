// Stand-in for the RateLimiter package (not served): runs actions so that no constraint's count per
// interval is exceeded, waiting when a limit is reached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RateLimiter
{
    public interface IAwaitableConstraint
    {
        /// <summary>
        /// Waits until one more call is allowed and counts it.
        /// </summary>
        Task WaitForReadiness(CancellationToken cancellationToken);
    }

    /// <summary>
    /// At most <c>count</c> calls in any window of <c>interval</c>.
    /// </summary>
    public class CountByIntervalAwaitableConstraint : IAwaitableConstraint
    {
        private readonly int _count;
        private readonly TimeSpan _interval;
        private readonly Queue<DateTime> _calls = new Queue<DateTime>();
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        public CountByIntervalAwaitableConstraint(int count, TimeSpan interval)
        {
            if (count <= 0) throw new ArgumentOutOfRangeException(nameof(count));
            if (interval <= TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(interval));
            _count = count;
            _interval = interval;
        }

        public async Task WaitForReadiness(CancellationToken cancellationToken)
        {
            await _lock.WaitAsync(cancellationToken);
            try
            {
                while (true)
                {
                    var now = DateTime.UtcNow;
                    while (_calls.Count > 0 && now - _calls.Peek() >= _interval)
                    {
                        _calls.Dequeue();
                    }
                    if (_calls.Count < _count)
                    {
                        _calls.Enqueue(now);
                        return;
                    }
                    await Task.Delay(_calls.Peek() + _interval - now, cancellationToken);
                }
            }
            finally
            {
                _lock.Release();
            }
        }
    }

    public class TimeLimiter
    {
        private readonly IReadOnlyList<IAwaitableConstraint> _constraints;

        private TimeLimiter(IReadOnlyList<IAwaitableConstraint> constraints)
        {
            _constraints = constraints;
        }

        public static TimeLimiter Compose(params IAwaitableConstraint[] constraints)
        {
            return new TimeLimiter(constraints.ToList());
        }

        public async Task Enqueue(Func<Task> perform, CancellationToken cancellationToken = default)
        {
            await WaitAll(cancellationToken);
            await perform();
        }

        public async Task<T> Enqueue<T>(Func<Task<T>> perform, CancellationToken cancellationToken = default)
        {
            await WaitAll(cancellationToken);
            return await perform();
        }

        private async Task WaitAll(CancellationToken cancellationToken)
        {
            foreach (var constraint in _constraints)
            {
                await constraint.WaitForReadiness(cancellationToken);
            }
        }
    }
}
