/*
 * Provides the INotifyCenter publish/subscribe service as a singleton that is either Redis-backed
 * or in-process, depending on configuration. Callers get a subscription id from Subscribe, pass it
 * back to Unsubscribe, and call Trigger to hand an argument to every handler registered under an
 * event name. The Redis variant publishes the argument as JSON on a channel named after the event
 * and runs one background read loop per subscription on its own pooled client. The in-process
 * variant keeps handlers in a nested dictionary guarded by one lock and calls them synchronously.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NewLife.Caching;
using NewLife.Serialization;
using Microsoft.Extensions.Configuration;
using Grapecity.Enterprise.Server.Services;

namespace Grapecity.Enterprise.Server
{
    internal static class ServiceExtensionsForNotifyCenter
    {
        public static IServiceCollection AddNotifyCenter(this IServiceCollection services)
        {
            // The factory runs when INotifyCenter is first resolved, so a missing Redis connection
            // string surfaces as an exception at that point rather than at registration.
            return services.AddSingleton<INotifyCenter>(svc =>
            {
                var logger = svc.GetRequiredService<ILoggerFactory>().CreateLogger<INotifyCenter>();
                var configuration = svc.GetRequiredService<IConfiguration>();
                // bool.TryParse accepts only true or false in any letter case; a missing value, or
                // one such as "1" or "yes", selects the in-process NotifyCenter.
                var hasRedisConfig = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var isRedisEnable) && isRedisEnable;
                if (hasRedisConfig)
                {
                    var configurationstring = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
                    if (string.IsNullOrEmpty(configurationstring))
                    {
                        throw new Exception("Invalid redis config string configuration.");
                    }
                    return new RedisNotifyCenter(configurationstring, logger);
                }
                return new NotifyCenter(logger);
            });
        }

        /// <summary>
        /// Each Subscribe creates a Subscription record holding its cancellation source and
        /// read-loop task; the list of records is guarded by _lock and is searched by Unsubscribe
        /// to stop a loop.
        /// </summary>
        private class RedisNotifyCenter : INotifyCenter
        {
            private readonly ILogger<INotifyCenter> _logger;
            private readonly Redis _redis;
            private readonly List<Subscription> _subscriptions = new List<Subscription>();
            private readonly object _lock = new object();

            public RedisNotifyCenter(string connectionstring, ILogger<INotifyCenter> logger)
            {
                this._logger = logger;
                this._redis = new Redis();
                this._redis.Init(connectionstring);

                logger.LogInformation("NotifyCenter (Redis) service started.");
            }

            /// <summary>
            /// Handlers never receive the object passed to Trigger: the JSON payload is
            /// deserialized into a Dictionary&lt;string, dynamic&gt;, so a handler must read values
            /// by key. The read loop is started without awaiting, so the id is returned as soon as
            /// the task exists, and a handler exception is logged without ending the loop.
            /// </summary>
            public string Subscribe(string eventName, Action<object> action)
            {
                var source = new CancellationTokenSource();
                var subId = Guid.NewGuid().ToString();
                var task = SubscribeAsync(eventName, (_, json) =>
                {
                    try
                    {
                        var result = json.ToJsonEntity<Dictionary<string,dynamic>>();
                        action(result);
                        this._logger.LogInformation($"Received event {eventName} and processed. SubscriptionId is {subId}.");
                    }
                    catch (Exception e)
                    {
                        this._logger.LogWarning(e, $"Received event {eventName} but failed to process. SubscriptionId is {subId}.");
                    }
                }, source.Token);

                Subscription subscription = new Subscription()
                {
                    SubscriptionId = subId,
                    CancellationTokenSource = source,
                    Event = eventName,
                    InternalTask = task
                };

                lock (_lock)
                {
                    this._subscriptions.Add(subscription);
                }

                return subId;
            }

            public void Trigger(string eventName, object arg)
            {
                // A null argument publishes nothing, so Redis subscribers never see a null
                // payload.
                if (arg == null) return;
                var pubsub = new PubSub(this._redis, eventName);
                // Redis delivers the message to whichever clients are subscribed to the channel at
                // that moment, including this process's own loops; a loop whose SUBSCRIBE has not
                // yet completed does not see it.
                pubsub.Publish(arg.ToJson(false));

                this._logger.LogInformation("Event " + eventName + " published.");
            }

            public void Unsubscribe(string subscriptionId)
            {
                lock (_lock)
                {
                    // Both lookups run under the lock, so a subscribe adding to the list on
                    // another thread cannot break the scan.
                    var found = this._subscriptions.FirstOrDefault(s => s.SubscriptionId == subscriptionId);
                    if (found == null) return;

                    found = this._subscriptions.FirstOrDefault(s => s.SubscriptionId == subscriptionId);
                    if (found == null) return;

                    // Cancelling ends the read loop, and Wait gives it up to one second. If the
                    // loop has not stopped by then, Wait returns false without throwing and the
                    // record is still removed in finally.
                    found.CancellationTokenSource.Cancel();
                    try
                    {
                        found.InternalTask.Wait(TimeSpan.FromSeconds(1.0));
                    }
                    catch (AggregateException e) when (e.InnerExceptions.All(x => x is OperationCanceledException))
                    {
                        // The read loop ended through cancellation, which is the expected outcome.
                    }
                    finally
                    {
                        this._subscriptions.Remove(found);
                    }
                }
            }

            private class Subscription
            {
                public string Event { get; set; }
                public string SubscriptionId { get; set; }
                public CancellationTokenSource CancellationTokenSource { get; set; }
                public Task InternalTask { get; set; }
            }

            /// <summary>
            /// A pooled client is held for the whole subscription because a Redis connection in
            /// subscribe mode only receives pushed replies. Each relevant reply is an array of
            /// three strings: kind, channel and payload. Anything else, such as the subscribe
            /// confirmation whose kind is not "message", is skipped.
            /// </summary>
            public async Task SubscribeAsync(string channel, Action<string, string> onMessage, CancellationToken cancellationToken)
            {
                RedisClient client = this._redis.Pool.Get();
                client.Reset();
                var args = new object[] { channel };
                await client.ExecuteAsync<string[]>("SUBSCRIBE", args);

                // When cancellation is seen here between messages, the loop exits, the channel is
                // unsubscribed and the client goes back to the pool.
                while (!cancellationToken.IsCancellationRequested)
                {
                    var msg = await client.ReadMoreAsync<string[]>(cancellationToken);

                    if (msg.Length != 3 || msg[0] != "message")
                    {
                        continue;
                    }
               
                    onMessage(msg[1], msg[2]);
                }

                await client.ExecuteAsync<string[]>("UNSUBSCRIBE", args);

                this._redis.Pool.Put(client);
            }
        }
        /// <summary>
        /// Handlers are kept per event name as a map from subscription id to action, and all access
        /// goes through one lock.
        /// </summary>
        private class NotifyCenter : INotifyCenter
        {
            public NotifyCenter(ILogger<INotifyCenter> logger)
            {
                this._logger = logger;
                this._subscriptions = new Dictionary<string, Dictionary<string,Action<object>>>();
            }

            public string Subscribe(string eventName, Action<object> action)
            {
                lock (_lock)
                {
                    if (!this._subscriptions.TryGetValue(eventName, out var subscription))
                    {
                        subscription = new Dictionary<string, Action<object>>();
                        _subscriptions[eventName] = subscription;
                    }

                    var subscriptionId = Guid.NewGuid().ToString();
                    // A null action is replaced with a no-op, so Trigger can call every stored
                    // entry without checking for null.
                    subscription[subscriptionId] = action ?? (_ => { });
                    return subscriptionId;
                }
            }

            public void Trigger(string eventName, object arg)
            {
                // Looked up under the lock, so a subscribe growing the dictionary on another
                // thread cannot hide a known event.
                lock (_lock)
                {
                    // Handlers run one after another on the calling thread while the lock is held,
                    // so a slow handler delays every other Subscribe, Trigger and Unsubscribe. An
                    // exception from one handler is logged and the remaining handlers still run.
                    // An unknown event, or one with no handlers, does nothing.
                    if (this._subscriptions.ContainsKey(eventName))
                    {
                        if (this._subscriptions.TryGetValue(eventName, out var subscription) && subscription.Any())
                        {
                            foreach (var sub in subscription)
                            {
                                try
                                {
                                    sub.Value(arg);
                                    this._logger.LogInformation($"Event {eventName} triggered. SubscriptionId is {sub.Key}.");
                                }
                                catch (Exception e)
                                {
                                    this._logger.LogWarning(e, $"Event {eventName} triggered and failed. SubscriptionId is {sub.Key}.");
                                }
                            }
                        }
                    }
                }
            }

            public void Unsubscribe(string subscriptionId)
            {
                // Scans under the lock; ids are GUIDs, so at most one event can hold a given id.
                lock (_lock)
                {
                    // An unknown id is a no-op. Removing the last handler leaves an empty
                    // dictionary for that event, which Trigger skips through its Any() check.
                    if (this._subscriptions.Values.Any(d => d.ContainsKey(subscriptionId)))
                    {
                        foreach (var kv in this._subscriptions)
                        {
                            if (kv.Value.ContainsKey(subscriptionId))
                            {
                                kv.Value.Remove(subscriptionId);
                            }
                        }
                    }
                }
            }

            private readonly ILogger<INotifyCenter> _logger;

            private readonly Dictionary<string, Dictionary<string,Action<object>>> _subscriptions;
            private readonly object _lock = new object();
        }
    }
}
