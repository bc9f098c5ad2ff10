/*
 * Picks routees in rotation using one counter that every Select call advances atomically, so
 * concurrent callers each get a distinct position.
 */
using Akka.Actor;
using Akka.Routing;
using Akka.Util.Internal;
using System.Threading;

namespace Grapecity.Enterprise.Scheduler.Router
{
    public sealed class LeastTaskRoutingLogic : RoutingLogic
    {
        private int _next;

        /// <summary>
        /// Starting at -1 makes the first increment yield 0, so the first message goes to routee 0.
        /// </summary>
        public LeastTaskRoutingLogic() : this(-1)
        {
        }

        public LeastTaskRoutingLogic(int next)
        {
            _next = next;
        }

        public override Routee Select(object message, Routee[] routees)
        {
            if (routees.Length > 0)
            {
                // Masking off the sign bit keeps the value non-negative once the counter wraps
                // past int.MaxValue. With three routees, counter values 0, 1, 2, 3 select 0, 1, 2,
                // 0.
                var c = routees.Length;
                /**
                     * The number 2147483647 (also 0x7FFFFFFF) is the maximum value
                     * of a 32-bit signed integer.
                     */
                var nonNegative = (Interlocked.Increment(ref _next) & int.MaxValue) % c;
                return routees[nonNegative < 0 ? (c + nonNegative - 1) : nonNegative];
            }

            // An empty routee array yields NoRoutee instead of an index error.
            return Routee.NoRoutee;

        }
    }
}
