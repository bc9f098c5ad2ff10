/*
 * Collects envelope trigger callbacks into a two-level lookup keyed by entity type, then by
 * trigger stage. StorageTriggerConfigurator builds one StorageTriggerConfig and one
 * StorageEnvelopeTriggerRegister that writes into it. AddEnvelopeTrigger hands that register to
 * the caller's callback, and each On... call appends an Action under its TriggerType. Actions are
 * stored as object, so only the On... method that added them fixes their argument type.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    internal class StorageTriggerConfig
    {
        /// <summary>
        /// Example: OnUpdating&lt;Order&gt;(a) followed by OnUpdated&lt;Order&gt;(b) gives
        /// EnvelopeTriggers[typeof(Order)] containing Updating → [a] and Updated → [b].
        /// </summary>
        public Dictionary<Type, Dictionary<TriggerType, List<object>>> EnvelopeTriggers = new Dictionary<Type, Dictionary<TriggerType, List<object>>>();

        /// <summary>
        /// Creates the inner dictionary and the action list on first use, then appends; adding the
        /// same action twice stores it twice, and actions keep their add order.
        /// </summary>
        public void AddEnvelopeTrigger<T>(TriggerType triggerType, object action)
        {
            if (!EnvelopeTriggers.TryGetValue(typeof(T), out var triggerActions))
            {
                triggerActions = new Dictionary<TriggerType, List<object>>();
                EnvelopeTriggers[typeof(T)] = triggerActions;
            }
            if (!triggerActions.TryGetValue(triggerType, out var actions))
            {
                actions = new List<object>();
                triggerActions[triggerType] = actions;
            }
            actions.Add(action);
        }
    }

    /// <summary>
    /// Writes straight into the config it receives, so registrations end up in whichever config was
    /// passed to the constructor.
    /// </summary>
    internal class StorageEnvelopeTriggerRegister : IStorageEnvelopeTriggerRegister
    {
        private readonly StorageTriggerConfig _config;

        public StorageEnvelopeTriggerRegister(StorageTriggerConfig config)
        {
            _config = config;
        }
        /// <summary>
        /// Stores the typed Action as object under its TriggerType, so code reading the list must
        /// cast it back to the Action of the matching argument class.
        /// </summary>
        public IStorageEnvelopeTriggerRegister OnInserted<TEntity>(Action<InsertedEnvelopeTriggerArg<TEntity>> action)
        {
            _config.AddEnvelopeTrigger<TEntity>(TriggerType.Inserted, action);
            return this;
        }

        public IStorageEnvelopeTriggerRegister OnInserting<TEntity>(Action<InsertingEnvelopeTriggerArg<TEntity>> action)
        {
            _config.AddEnvelopeTrigger<TEntity>(TriggerType.Inserting, action);
            return this;

        }

        public IStorageEnvelopeTriggerRegister OnUpdating<TEntity>(Action<UpdatingEnvelopeTriggerArg<TEntity>> action)
        {
            _config.AddEnvelopeTrigger<TEntity>(TriggerType.Updating, action);
            return this;
        }

        public IStorageEnvelopeTriggerRegister OnUpdated<TEntity>(Action<UpdatedEnvelopeTriggerArg<TEntity>> action)
        {
            _config.AddEnvelopeTrigger<TEntity>(TriggerType.Updated, action);
            return this;
        }

        public IStorageEnvelopeTriggerRegister OnDeleting<TEntity>(Action<DeletingEnvelopeTriggerArg<TEntity>> action)
        {
            _config.AddEnvelopeTrigger<TEntity>(TriggerType.Deleting, action);
            return this;
        }

        public IStorageEnvelopeTriggerRegister OnDeleted<TEntity>(Action<DeletedEnvelopeTriggerArg<TEntity>> action)
        {
            _config.AddEnvelopeTrigger<TEntity>(TriggerType.Deleted, action);
            return this;
        }

        public IStorageEnvelopeTriggerRegister OnSoftDeleting<TEntity>(Action<SoftDeletingEnvelopeTriggerArg<TEntity>> action)
        {
            _config.AddEnvelopeTrigger<TEntity>(TriggerType.SoftDeleting, action);
            return this;
        }

        public IStorageEnvelopeTriggerRegister OnSoftDeleted<TEntity>(Action<SoftDeletedEnvelopeTriggerArg<TEntity>> action)
        {
            _config.AddEnvelopeTrigger<TEntity>(TriggerType.SoftDeleted, action);
            return this;
        }
    }

    /// <summary>
    /// Owns one config and one register for its whole lifetime; GetConfig returns that same config,
    /// so registrations made later stay visible.
    /// </summary>
    internal class StorageTriggerConfigurator : IStorageTriggerConfigurator, IStorageConfigProvider<StorageTriggerConfig>
    {
        private readonly StorageTriggerConfig _config;
        private readonly StorageEnvelopeTriggerRegister _envelopeTrigger;
        public StorageTriggerConfigurator()
        {
            _config = new StorageTriggerConfig();
            // The register must share _config; otherwise triggers added through AddEnvelopeTrigger
            // would never reach GetConfig.
            _envelopeTrigger = new StorageEnvelopeTriggerRegister(_config);
        }

        public IStorageTriggerConfigurator AddEnvelopeTrigger(Action<IStorageEnvelopeTriggerRegister> trigger)
        {
            // The callback runs at once, so all of its registrations happen during this call.
            trigger(_envelopeTrigger);
            return this;
        }

        public StorageTriggerConfig GetConfig()
        {
            return _config;
        }

        public void ValidateConfig()
        {
        }
    }

    /// <summary>
    /// Pairs each operation into a before stage and an after stage; the soft deletion stages are
    /// kept apart from hard deletion.
    /// </summary>
    internal enum TriggerType
    {
        Inserting, Inserted,
        Updating, Updated,
        Deleting, Deleted,
        SoftDeleting, SoftDeleted,
    }

    /// <summary>
    /// Setters are internal, so only this assembly fills in these arguments; callbacks elsewhere
    /// can read them but not set them.
    /// </summary>
    public class DeletedEnvelopeTriggerArg<T>
    {
        public Facade.IStorageSession Session { get; internal set; }
        public Facade.Envelope<T> EnvelopeSnapshot { get; internal set; }
    }

    public class DeletingEnvelopeTriggerArg<T>
    {
        public Facade.IStorageSession Session { get; internal set; }
        public Facade.Envelope<T> Envelope { get; internal set; }
    }

    public class InsertedEnvelopeTriggerArg<T>
    {
        public Facade.IStorageSession Session { get; internal set; }
        public Facade.Envelope<T> EnvelopeSnapshot { get; internal set; }
    }

    public class InsertingEnvelopeTriggerArg<T>
    {
        public Facade.IStorageSession Session { get; internal set; }
        public Facade.Envelope<T> Envelope { get; internal set; }
    }

    public class SoftDeletedEnvelopeTriggerArg<T>
    {
        public Facade.IStorageSession Session { get; internal set; }
        public Facade.Envelope<T> EnvelopeSnapshot { get; internal set; }
    }

    public class SoftDeletingEnvelopeTriggerArg<T>
    {
        public Facade.IStorageSession Session { get; internal set; }
        public Facade.Envelope<T> Envelope { get; internal set; }
    }

    public class UpdatedEnvelopeTriggerArg<T>
    {
        public Facade.IStorageSession Session { get; internal set; }
        public Facade.Envelope<T> EnvelopeSnapshot { get; internal set; }
    }

    public class UpdatingEnvelopeTriggerArg<T>
    {
        public Facade.IStorageSession Session { get; internal set; }
        public Facade.Envelope<T> Envelope { get; internal set; }
    }
}
