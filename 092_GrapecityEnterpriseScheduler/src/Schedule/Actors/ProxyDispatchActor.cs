/*
 * Hands out proxy actors to tasks, choosing only proxies whose node has reported a processor for
 * the task's type. When a proxy node comes online, a load-registries request is scheduled to it.
 * The node's AddDispatchRegistriesMessage reply cancels that pending request and records its
 * registries under the node address. An available-proxy request becomes a DispatchTaskMessage
 * asked of this actor itself, filtered by MatchProxy, and the result is piped back to the
 * requester. Rent counts per proxy rise on each rent and fall on each return; when a node leaves,
 * processor types no remaining node offers are reported to the parent.
 */
using Akka.Actor;
using Akka.Event;
using Grapecity.Enterprise.Scheduler.Common.Messages.Internals.Proxy;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Quartz;
using Grapecity.Enterprise.Scheduler.Schedule.Messages.Internals;
using Microsoft.Extensions.Configuration;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Grapecity.Enterprise.Scheduler.Schedule.Actors
{
    internal class ProxyDispatchActor : DispatchActor
    {
        /// <summary>
        /// Registries per node address; because of TryAdd, a second report for an address already
        /// present is ignored until ProcessRemoveNode drops that address.
        /// </summary>
        private readonly Dictionary<Address, TaskProcessorRegistry[]> _registryMap;
        /// <summary>
        /// An entry exists only while a proxy has at least one outstanding rent.
        /// </summary>
        private readonly Dictionary<IActorRef, int> _rents;
        /// <summary>
        /// Pending delayed load-registries sends, keyed by the proxy actor they target.
        /// </summary>
        private readonly Dictionary<IActorRef, ICancelable> _delaySendMessages;

        public ProxyDispatchActor(IConfiguration configuration) : base(configuration, "proxy", false)
        {
            _registryMap = new Dictionary<Address, TaskProcessorRegistry[]>();
            _rents = new Dictionary<IActorRef, int>();
            _delaySendMessages = new Dictionary<IActorRef, ICancelable>();

            Receive<AddDispatchRegistriesMessage>(p =>
            {
                // Matched by root address because the message carries only the node address, not
                // the proxy reference; only the first match is cancelled.
                var key = _delaySendMessages.Keys.FirstOrDefault(key => key.Path.Root.Address.Equals(p.Address));
                if (key != null)
                {
                    if (_delaySendMessages.Remove(key, out var value))
                    {
                        _logger.Debug("receive the task processor registries from {path}, the task of delaying register processors will be cancelled.", p.Address);
                        value.Cancel();
                    }
                }
                if (_registryMap.TryAdd(p.Address, p.Registries))
                {
                    _logger.Debug("Register the processor for type {types} tasks at address {address}",
                        string.Join(", ", p.Registries.Select(c => c.Type.UniqueType)), p.Address);
                }
            });
            Receive<ReturnProxyMessage>(p =>
            {
                // A return for a proxy with no recorded rent is only logged, so DecreaseTaskCount
                // runs at most once per rent.
                if (_rents.TryGetValue(p.Proxy, out var count))
                {
                    // Example: a count of 2 becomes 1, while a count of 1 removes the entry.
                    if (count <= 1)
                    {
                        _rents.Remove(p.Proxy);
                    }
                    else
                    {
                        _rents[p.Proxy] = count - 1;
                    }
                    _logger.Debug("return proxy: {proxy}", p.Proxy.Path);
                    DecreaseTaskCount(p.Proxy);
                }
                else
                {
                    _logger.Debug("not found the rent proxy {proxy} in {self}", p.Proxy.Path, Self.Path);
                }
            });
            Receive<GetAvailableProxyMessage>(p =>
            {
                // Sender is captured here because the PipeTo continuation runs after this handler
                // returns, when Sender no longer refers to this requester.
                var sender = Sender;
                Self.Ask<DispatchResultMessage>(
                            new DispatchTaskMessage()
                            {
                                TaskID = p.TaskID,
                                RequestActor = sender,
                                Predicate = (actor) => MatchProxy(actor, p.Type)
                            }
                        ).PipeTo(
                            sender,
                            success: result => { return new GetAvailableProxyAckMessage() { TaskID = p.TaskID, Proxy = result.Runner }; }
                        );
            });
        }

        protected override void PostStop()
        {
            // Cancelling prevents load requests from going out after the actor has stopped.
            foreach (var task in _delaySendMessages.Values)
            {
                task.Cancel();
            }
            _delaySendMessages.Clear();
            base.PostStop();
        }

        protected override ActorPath GetRootActorPath(Address address)
        {
            return new RootActorPath(address) / "user" / "schedule-proxy";
        }
        protected override int MaxTasksPerWorkers { get; set; }

        protected override void PostStash()
        {
        }

        protected override void UnStash()
        {
        }

        protected override bool NeedWatchRequestActor
        {
            get
            {
                return false;
            }
        }

        protected override void RecordRent(IActorRef request, IActorRef rent)
        {
            _logger.Debug("rent proxy: {proxy}", rent.Path);
            if (!_rents.TryGetValue(rent, out var _count))
            {
                _count = 0;
            }
            // The first rent of a proxy takes its count from 0 to 1.
            _rents[rent] = ++_count;
        }

        protected override void ProcessRemoveNode(IActorRef actorRef)
        {
            // Null references are ignored.
            if (actorRef == null)
            {
                return;
            }
            var address = actorRef.Path.Address;
            if (_delaySendMessages.Remove(actorRef, out var task))
            {
                task.Cancel();
            }
            if (_registryMap.Remove(address, out var reg))
            {
                // Collects identities still offered by the remaining nodes. For example, if node A
                // offered X and Y and node B offers Y, removing A reports only X as invalid.
                HashSet<string> hash = new();
                foreach (var item in _registryMap.Values.SelectMany(p => p))
                {
                    hash.Add(item.Identity);
                }
                var unregisted = reg.Where(r => !hash.Contains(r.Identity)).ToArray();
                if (unregisted.Any())
                {
                    _logger.Debug("will unregister the processor for type {types} tasks", string.Join(", ", unregisted.Select(p => p.Type.UniqueType)));
                    Context.Parent.Tell(new InvalidRegistriesMessage() { Registries = unregisted });
                }
            }
        }

        protected override void ProcessAddNode(IActorRef actorRef)
        {
            // Cancels any earlier pending send first, so a proxy that comes online again gets only
            // one delayed request.
            if (_delaySendMessages.Remove(actorRef, out var task))
            {
                task.Cancel();
            }
            _logger.Debug("detect the proxy {server} is online, and a delayed task will be created to register task processors.", actorRef.Path);
            // After 3 seconds, the proxy is asked to load its registries, with the parent as
            // ScheduleActor and this actor as sender.
            var cancelable = Context.System.Scheduler.ScheduleTellOnceCancelable(TimeSpan.FromSeconds(3), actorRef, new LoadTaskProcessorRegistriesMessage() { ScheduleActor = Context.Parent }, Self);
            _delaySendMessages[actorRef] = cancelable;
        }

        private bool MatchProxy(IActorRef actor, TaskType type)
        {
            // Quartz job execution can run on any proxy, whatever it has registered.
            if (type == QuartzJobExecute.Instance)
            {
                return true;
            }
            // A proxy whose node has not yet reported registries does not match.
            if (_registryMap.TryGetValue(actor.Path.Root.Address, out var registries))
            {
                return registries.Any(r => r.Type.UniqueType == type.UniqueType);
            }
            return false;
        }

        public static Props Props(IConfiguration configuration)
        {
            return Akka.Actor.Props.Create(() => new ProxyDispatchActor(configuration));
        }
        #region Message

        /// <summary>
        /// Carries a node address and the task processors registered there.
        /// </summary>
        public class AddDispatchRegistriesMessage
        {
            public Address Address { get; set; }

            public TaskProcessorRegistry[] Registries { get; set; }
        }

        /// <summary>
        /// Registries that no node offers any more, sent to the parent.
        /// </summary>
        public class InvalidRegistriesMessage
        {
            public TaskProcessorRegistry[] Registries { get; set; }
        }
        /// <summary>
        /// Sent when a rented proxy is handed back.
        /// </summary>
        public class ReturnProxyMessage
        {
            public IActorRef Proxy { get; set; }
        }

        #endregion
    }
}
