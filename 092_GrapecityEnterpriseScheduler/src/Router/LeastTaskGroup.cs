/*
 * Defines a router group whose routees are given as actor paths, either directly or from the
 * "routees.paths" config list. Its router chooses among them with LeastTaskRoutingLogic, which
 * takes each routee in turn. A surrogate carries the paths and the dispatcher so that the group
 * can be rebuilt after serialization.
 */
using Akka.Actor;
using Akka.Configuration;
using Akka.Dispatch;
using Akka.Routing;
using Akka.Util;
using Akka.Util.Internal;
using Akka.Util.Reflection;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Scheduler.Router
{
    public sealed class LeastTaskGroup : Group
    {
        /// <summary>
        /// Every constructor forwards to the paths-plus-dispatcher constructor and uses the default
        /// dispatcher.
        /// </summary>
        public LeastTaskGroup(params string[] paths) : this(paths, Dispatchers.DefaultDispatcherId)
        {
        }

        public LeastTaskGroup(IEnumerable<string> paths)
            : this(paths, Dispatchers.DefaultDispatcherId)
        {
        }

        /// <summary>
        /// A config without routees.paths falls back to an empty path list.
        /// </summary>
        public LeastTaskGroup(Config config)
            : this(config.GetStringList("routees.paths", new string[0]), Dispatchers.DefaultDispatcherId)
        {
        }

        public LeastTaskGroup(IEnumerable<string> paths, string routerDispatcher) : base(paths, routerDispatcher)
        {
        }

        public override Akka.Routing.Router CreateRouter(ActorSystem system)
        {
            // Each call creates a new routing logic, so each router keeps its own counter and
            // starts at the first routee.
            return new Akka.Routing.Router(new LeastTaskRoutingLogic());
        }

        public override IEnumerable<string> GetPaths(ActorSystem system)
        {
            return InternalPaths;
        }

        public override ISurrogate ToSurrogate(ActorSystem system)
        {
            return new LeastTaskGroupSurrogate()
            {
                Paths = InternalPaths,
                RouterDispatcher = RouterDispatcher,
            };
        }

        public class LeastTaskGroupSurrogate : ISurrogate
        {
            public IEnumerable<string> Paths { get; set; }
            public string RouterDispatcher { get; set; }
            /// <summary>
            /// Rebuilds the group from the paths and dispatcher that ToSurrogate saved.
            /// </summary>
            public ISurrogated FromSurrogate(ActorSystem system)
            {
                return new LeastTaskGroup(Paths, RouterDispatcher);
            }
        }
    }
}
