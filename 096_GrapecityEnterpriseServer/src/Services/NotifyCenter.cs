/*
 * Runs an in-process publish/subscribe registry keyed by event name. Each subscription is stored
 * under its event with a fresh GUID id, which is later used to unsubscribe. All three operations
 * take the same lock, so handlers run synchronously on the triggering thread while that lock is
 * held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services
{
    class NotifyCenter : INotifyCenter
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Maps event name to (subscription id to handler). Every read and write of it happens
        /// under _lock.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, Action<object>>> _subscriptions;
        private readonly ILogger<NotifyCenter> _logger;

        public NotifyCenter(ILogger<NotifyCenter> logger)
        {
            _logger = logger;
            _subscriptions = new Dictionary<string, Dictionary<string, Action<object>>>();
        }

        public string Subscribe(string eventName, Action<object> action)
        {
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(eventName, out var subs))
                {
                    subs = new Dictionary<string, Action<object>>();
                    _subscriptions[eventName] = subs;
                }
                var id = Guid.NewGuid().ToString();
                // A null action is stored as a no-op, so Trigger never invokes null.
                subs[id] = action ?? (_ => {});
                return id;
            }
        }

        public void Trigger(string eventName, object arg)
        {
            lock (_lock)
            {
                // Both lookups run under the lock, so a subscribe that grows the dictionary on
                // another thread cannot hide a known event.
                if (!_subscriptions.ContainsKey(eventName)) return;
                if (!_subscriptions.TryGetValue(eventName, out var subs)) return;
                // An event whose subscriptions were all removed still has an empty inner
                // dictionary, and it stops here.
                if (!subs.Any()) return;

                foreach (var sub in subs)
                {
                    // Each handler is isolated. An exception from one is logged as a warning, and
                    // the remaining handlers still run.
                    try
                    {
                        sub.Value(arg);
                        _logger.LogInformation($"Event {eventName} triggered. SubscriptionId is {sub.Key}.");
                    }
                    catch (Exception e)
                    {
                        _logger.LogWarning(e, $"Event {eventName} triggered and failed. SubscriptionId is {sub.Key}.");
                    }
                }
            }
        }

        public void Unsubscribe(string subscriptionId)
        {
            lock (_lock)
            {
                // Unknown ids return at once; removal below rechecks each event's subscriptions.
                if (!_subscriptions.Values.Any(d => d.ContainsKey(subscriptionId))) return;

                // An id is unique across events, since it is a new GUID. Still, every event's map
                // is checked, and the id is removed wherever it appears.
                foreach (var subs in _subscriptions)
                {
                    if (subs.Value.ContainsKey(subscriptionId))
                    {
                        subs.Value.Remove(subscriptionId);
                    }
                }
            }
        }
    }
}
