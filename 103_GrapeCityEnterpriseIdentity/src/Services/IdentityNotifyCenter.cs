/*
 * Dispatches named events to callbacks within the process. Each subscription gets a fresh GUID id
 * and is stored under its event name. All three methods work on that nested dictionary while
 * holding the single _lock, so callbacks run synchronously on the triggering thread, and other
 * subscribe, trigger and unsubscribe calls wait until they return.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.Global;

#nullable enable

namespace GrapeCity.Enterprise.Identity.Services
{
    public class IdentityNotifyCenter: IIdentityNotifyCenter
    {
        private readonly ILogger<IdentityNotifyCenter> _logger;
        /// <summary>
        /// Maps event name to subscription id to callback; an inner dictionary stays in place after
        /// its last subscription is removed.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string,Action<object>>> _subscriptions;
        private readonly object _lock = new();

        public IdentityNotifyCenter(ILogger<IdentityNotifyCenter> logger)
        {
            _logger = logger;
            _subscriptions = new();
        }

        public string Subscribe(string eventName, Action<object> action)
        {
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(eventName, out var dict))
                {
                    dict = new();
                    _subscriptions[eventName] = dict;
                }
                var key = Guid.NewGuid().ToString();
                // A null action is stored as a no-op, so Trigger never calls null; subscribing the
                // same action twice yields two ids and two calls.
                dict[key] = action ?? (o => { });
                return key;
            }
        }

        public void Trigger(string eventName, object arg)
        {
            // This check and the read below both run under the lock, so a concurrent subscribe
            // cannot hide a known event.
            lock (_lock)
            {
                if (_subscriptions.ContainsKey(eventName))
                {
                    if (_subscriptions.TryGetValue(eventName, out var dict) && dict.Any())
                    {
                        // Dictionary enumeration order is not specified, so subscribers must not
                        // rely on being called in the order they subscribed.
                        foreach (var kvp in dict)
                        {
                            // An exception from one callback is logged and not rethrown, so the
                            // remaining subscribers are still called.
                            try
                            {
                                kvp.Value(arg);
                                _logger.LogInformation($"Event {eventName} triggered. SubscriptionId is {kvp.Key}.");
                            }
                            catch (Exception e)
                            {
                                _logger.LogWarning(e, $"Event {eventName} triggered and failed. SubscriptionId is {kvp.Key}.");
                            }
                        }
                    }
                }
            }
        }

        public void Unsubscribe(string subscriptionId)
        {
            // Unknown ids are ignored; the scan and the removal both run under the lock.
            lock (_lock)
            {
                if (_subscriptions.Values.Any(d=> d.ContainsKey(subscriptionId)))
                {
                    foreach (var kvp in _subscriptions)
                    {
                        if (kvp.Value.ContainsKey(subscriptionId))
                        {
                            kvp.Value.Remove(subscriptionId);
                        }
                    }
                }
            }
        }
    }
}
