/*
 * Keeps named task listeners, each paired with a predicate, and records for each task which of
 * them apply to it. The Add methods reject empty or already-used names and then use reflection to
 * record which listener interface steps each listener implements explicitly. AttachTaskToListeners
 * picks listeners by the kind of the task's processor registry (local or worker) and by the
 * predicate, and stores their names in the task's context. GetAvailables later reads those names
 * back and pairs each listener with its recorded steps. A task that was never attached, or that
 * matched no listener, yields nothing.
 */
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Context;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.Serialization;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.TaskListener;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Reflection;

namespace Grapecity.Enterprise.Scheduler
{
    internal class ListenerManager
    {
        private readonly TaskProcessorRegistry[] _registries;
        private readonly ILogger _logger;
        /// <summary>
        /// Registration order is kept, and GetAvailables yields listeners in this order.
        /// </summary>
        private ConcurrentQueue<(IListener, Predicate<ScheduleTask>)> _listeners = [];
        /// <summary>
        /// A listener has an entry only if ParseImpact found at least one step; a missing entry
        /// means emptyHash.
        /// </summary>
        private ConcurrentDictionary<IListener, HashSet<string>> _impactdSteps = [];
        private const string _contextKey = "$$AttachedListeners";
        /// <summary>
        /// Shared by every listener without steps, so a caller that adds to it changes the result
        /// for all of them.
        /// </summary>
        private static readonly HashSet<string> emptyHash = [];

        public ListenerManager(TaskProcessorRegistry[] registries, ILogger<ListenerManager> logger)
        {
            _registries = registries;
            _logger = logger;
        }

        public void AddWorkerTaskListener(IWorkerTaskListener listener, Predicate<ScheduleTask> predicate)
        {
            // Validation runs before Enqueue, so a rejected listener is never queued and gets no
            // step entry.
            ValidateName(listener);

            _listeners.Enqueue((listener, predicate));
            ParseImpact(listener);
        }

        public void AddLocalTaskListener(ILocalTaskListener listener, Predicate<ScheduleTask> predicate)
        {
            ValidateName(listener);

            _listeners.Enqueue((listener, predicate));
            ParseImpact(listener);
        }

        public void AddConsumeResult(IConsumeResult listener, Predicate<ScheduleTask> predicate)
        {
            ValidateName(listener);

            _listeners.Enqueue((listener, predicate));
            ParseImpact(listener);
        }

        internal void AddSystemListener(IListener listener, Predicate<ScheduleTask> predicate)
        {
            ValidateName(listener);

            _listeners.Enqueue((listener, predicate));
            ParseImpact(listener);
        }

        public void AttachTaskToListeners(ScheduleTask task)
        {
            // Registries are matched on UniqueType, and the first match wins.
            var reg = _registries.FirstOrDefault(p => p.Type.UniqueType == task.Type.UniqueType);
            // For an unknown type the task gets no context entry, so GetAvailables yields nothing
            // for it.
            if (reg == null)
            {
                _logger.LogWarning("Cannot find the processor registered for the {type} task", task.Type);
                return;
            }

            IListener[] listeners;
            // Local registries take ILocalTaskListener and IConsumeResult listeners; worker
            // registries take IWorkerTaskListener and IConsumeResult. A system listener is picked
            // only if it also implements one of these interfaces.
            if (reg.IsLocal)
                listeners = _listeners.Where(p => (p.Item1 is ILocalTaskListener || p.Item1 is IConsumeResult) && p.Item2(task)).Select(p => p.Item1).ToArray();
            else
                listeners = _listeners.Where(p => (p.Item1 is IWorkerTaskListener || p.Item1 is IConsumeResult) && p.Item2(task)).Select(p => p.Item1).ToArray();

            // The context entry is created only when at least one listener matched.
            if (listeners.Any())
            {
                var ctx = ContextManager.GetOrCreate(task.ID);
                // Goes through the implicit conversion on RawSerializable, which wraps the name
                // array.
                RawSerializable<string[]> raw = listeners.Select(l => l.Name).ToArray();
                ctx.TryAdd(_contextKey, raw);
            }
        }

        /// <summary>
        /// This is a lazy iterator, so the context lookup happens only when the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<(Facade.TaskListener.IListener listener, HashSet<string> steps)> GetAvailables(TaskID taskID)
        {
            if (ContextManager.GetOrCreate(taskID).TryGetValue(_contextKey, out RawSerializable<string[]> raw))
            {
                // This name match is case-sensitive, while ValidateName compares names ignoring
                // case.
                foreach (var listener in _listeners.Select(p => p.Item1).Where(p => raw.Value!.Contains(p.Name)))
                {
                    yield return (listener, _impactdSteps.TryGetValue(listener, out var steps) ? steps : emptyHash);
                }
            }
        }

        private void ValidateName(IListener listener)
        {
            if (string.IsNullOrEmpty(listener.Name))
                throw new ArgumentException($"The name of the listener cannot be empty and must be unique");

            // When nothing matches, FirstOrDefault gives a default tuple whose Item1 is null,
            // which means there is no clash.
            var exist = _listeners.FirstOrDefault(p => p.Item1.Name.Equals(listener.Name, StringComparison.OrdinalIgnoreCase));
            if (exist.Item1 != null)
                throw new ArgumentException($"A {exist.Item1.GetType().Name} listener named {exist.Item1.Name} has been registered");
        }

        private void ParseImpact(IListener listener)
        {
            // DeclaredOnly leaves out methods inherited from base classes, so steps implemented in
            // a base listener are not recorded.
            var methodInfos = listener.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            HashSet<string> affectedSteps = [];
            foreach (var method in methodInfos)
            {
                // Explicit interface implementations carry dotted names such as
                // "Ns.ILocalTaskListener.Completed". That example splits so the second-to-last
                // part, ILocalTaskListener, is the interface and the last part, Completed, is the
                // step.
                var parts = method.Name.Split('.');
                if (parts.Length >= 2)
                {
                    var interfaceName = parts.Length - 2;
                    if (parts[interfaceName] == nameof(IWorkerTaskListener) || parts[interfaceName] == nameof(ILocalTaskListener))
                    {
                        affectedSteps.Add(parts[^1]);
                    }
                }
            }

            if (affectedSteps.Count > 0)
            {
                _impactdSteps.TryAdd(listener, affectedSteps);
            }
        }

        /// <summary>
        /// Wrapper stored in the task context. Both serialization and deserialization return a new
        /// wrapper around the same Value reference.
        /// </summary>
        private class RawSerializable<T> : IContextItemSerializable<RawSerializable<T>, RawSerializable<T>>, IContextItemDeserializable<RawSerializable<T>> where T : class
        {
            public T? Value { get; set; }

            public RawSerializable<T> Deserializable(IServiceProvider serviceProvider) => Clone();
            public RawSerializable<T> Serialize(IServiceProvider serviceProvider) => Clone();
            object IContextItemDeserializable.Deserializable(IServiceProvider serviceProvider) => Deserializable(serviceProvider);
            object IContextItemSerializable.Serialize(IServiceProvider serviceProvider) => Serialize(serviceProvider);

            private RawSerializable<T> Clone() => new RawSerializable<T> { Value = this.Value };
            public static implicit operator RawSerializable<T>(T value) => new RawSerializable<T> { Value = value };
        }
    }
}
