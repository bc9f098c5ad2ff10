/*
 * Lets callers register insert, update and delete handlers for an entity type through a fluent
 * interface that returns the same object each time. Each On method wraps the caller's action in a
 * delegate that takes the internal trigger argument; when run, that wrapper builds a private
 * adapter exposing the public event-argument interface and then calls the action. Wrappers are
 * stored in the StorageTriggerConfig resolved from the internal service provider, where
 * TriggerProvider looks them up and invokes them. No method here registers soft-delete handlers.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class TriggerRuntimeConfig : ITriggerRuntimeConfig
    {
        private readonly StorageTriggerConfig _triggerConfig;

        public TriggerRuntimeConfig(IServiceProvider storageInternalServices)
        {
            // GetRequiredService throws InvalidOperationException if StorageTriggerConfig is not
            // registered, so construction fails at once instead of at the first registration.
            _triggerConfig = storageInternalServices.GetRequiredService<StorageTriggerConfig>();
        }

        /// <summary>
        /// Copies Session and Envelope once in its constructor; the wrapper creates a new adapter
        /// on each call, so handlers never share an argument object.
        /// </summary>
        private class InsertingEventAdapter<TEntity> : IInsertingEnvelopeEventArg<TEntity>
        {
            public IStorageSession Session { get; }
            public Facade.Envelope<TEntity> Envelope { get; }

            public InsertingEventAdapter(InsertingEnvelopeTriggerArg<TEntity> arg)
            {
                Session = arg.Session;
                Envelope = arg.Envelope;
            }
        }

        /// <summary>
        /// Exposes EnvelopeSnapshot instead of Envelope, matching the detached envelope the
        /// provider supplies once an insert has completed.
        /// </summary>
        private class InsertedEventAdapter<TEntity> : IInsertedEnvelopeEventArg<TEntity>
        {
            public IStorageSession Session { get; }
            public Facade.Envelope<TEntity> EnvelopeSnapshot { get; }

            public InsertedEventAdapter(InsertedEnvelopeTriggerArg<TEntity> arg)
            {
                Session = arg.Session;
                EnvelopeSnapshot = arg.EnvelopeSnapshot;
            }
        }

        /// <summary>
        /// Mirrors the inserting adapter for updates, carrying the attached envelope as Envelope.
        /// </summary>
        private class UpdatingEventAdapter<TEntity> : IUpdatingEnvelopeEventArg<TEntity>
        {
            public IStorageSession Session { get; }
            public Facade.Envelope<TEntity> Envelope { get; }

            public UpdatingEventAdapter(UpdatingEnvelopeTriggerArg<TEntity> arg)
            {
                Session = arg.Session;
                Envelope = arg.Envelope;
            }
        }

        /// <summary>
        /// Mirrors the inserted adapter for updates, carrying EnvelopeSnapshot.
        /// </summary>
        private class UpdatedEventAdapter<TEntity> : IUpdatedEnvelopeEventArg<TEntity>
        {
            public IStorageSession Session { get; }
            public Facade.Envelope<TEntity> EnvelopeSnapshot { get; }

            public UpdatedEventAdapter(UpdatedEnvelopeTriggerArg<TEntity> arg)
            {
                Session = arg.Session;
                EnvelopeSnapshot = arg.EnvelopeSnapshot;
            }
        }

        /// <summary>
        /// Mirrors the inserting adapter for deletes, carrying the attached envelope as Envelope.
        /// </summary>
        private class DeletingEventAdapter<TEntity> : IDeletingEnvelopeEventArg<TEntity>
        {
            public IStorageSession Session { get; }
            public Facade.Envelope<TEntity> Envelope { get; }

            public DeletingEventAdapter(DeletingEnvelopeTriggerArg<TEntity> arg)
            {
                Session = arg.Session;
                Envelope = arg.Envelope;
            }
        }

        /// <summary>
        /// Mirrors the inserted adapter for deletes, carrying EnvelopeSnapshot.
        /// </summary>
        private class DeletedEventAdapter<TEntity> : IDeletedEnvelopeEventArg<TEntity>
        {
            public IStorageSession Session { get; }
            public Facade.Envelope<TEntity> EnvelopeSnapshot { get; }

            public DeletedEventAdapter(DeletedEnvelopeTriggerArg<TEntity> arg)
            {
                Session = arg.Session;
                EnvelopeSnapshot = arg.EnvelopeSnapshot;
            }
        }

        public ITriggerRuntimeConfig OnInserting<TEntity>(Action<IInsertingEnvelopeEventArg<TEntity>> action)
        {
            // A null action registers nothing, yet the method still returns this so the chain
            // continues.
            if (action != null)
            {
                // The wrapper must be exactly Action<InsertingEnvelopeTriggerArg<TEntity>>,
                // because the provider casts each stored handle to that type before calling it;
                // any other delegate type would cast to null.
                Action<InsertingEnvelopeTriggerArg<TEntity>> entryTrigger = (InsertingEnvelopeTriggerArg<TEntity> arg) =>
                {
                    IInsertingEnvelopeEventArg<TEntity> adaptedArg = new InsertingEventAdapter<TEntity>(arg);
                    action(adaptedArg);
                };
                // Stored with TEntity and TriggerType.Inserting, the keys OnInsertingEnvelope uses
                // for its lookup.
                _triggerConfig.AddEnvelopeTrigger<TEntity>(TriggerType.Inserting, entryTrigger);
            }

            // Returning this allows chaining, e.g. OnInserting<Order>(a).OnDeleted<Order>(b)
            // registers both handlers on one object.
            return this;
        }

        public ITriggerRuntimeConfig OnInserted<TEntity>(Action<IInsertedEnvelopeEventArg<TEntity>> action)
        {
            if (action != null)
            {
                // Wrapped into InsertedEventAdapter, so the action sees EnvelopeSnapshot rather
                // than Envelope.
                Action<InsertedEnvelopeTriggerArg<TEntity>> entryTrigger = (InsertedEnvelopeTriggerArg<TEntity> arg) =>
                {
                    IInsertedEnvelopeEventArg<TEntity> adaptedArg = new InsertedEventAdapter<TEntity>(arg);
                    action(adaptedArg);
                };
                // Kept under TriggerType.Inserted, which OnInsertedEnvelope reads.
                _triggerConfig.AddEnvelopeTrigger<TEntity>(TriggerType.Inserted, entryTrigger);
            }

            return this;
        }

        public ITriggerRuntimeConfig OnUpdating<TEntity>(Action<IUpdatingEnvelopeEventArg<TEntity>> action)
        {
            if (action != null)
            {
                // Delegate type matches the cast in OnUpdatingEnvelope.
                Action<UpdatingEnvelopeTriggerArg<TEntity>> entryTrigger = (UpdatingEnvelopeTriggerArg<TEntity> arg) =>
                {
                    IUpdatingEnvelopeEventArg<TEntity> adaptedArg = new UpdatingEventAdapter<TEntity>(arg);
                    action(adaptedArg);
                };
                // Kept under TriggerType.Updating, which OnUpdatingEnvelope reads.
                _triggerConfig.AddEnvelopeTrigger<TEntity>(TriggerType.Updating, entryTrigger);
            }

            return this;
        }

        public ITriggerRuntimeConfig OnUpdated<TEntity>(Action<IUpdatedEnvelopeEventArg<TEntity>> action)
        {
            if (action != null)
            {
                // Delegate type matches the cast in OnUpdatedEnvelope.
                Action<UpdatedEnvelopeTriggerArg<TEntity>> entryTrigger = (UpdatedEnvelopeTriggerArg<TEntity> arg) =>
                {
                    IUpdatedEnvelopeEventArg<TEntity> adaptedArg = new UpdatedEventAdapter<TEntity>(arg);
                    action(adaptedArg);
                };
                // Kept under TriggerType.Updated, which OnUpdatedEnvelope reads.
                _triggerConfig.AddEnvelopeTrigger<TEntity>(TriggerType.Updated, entryTrigger);
            }

            return this;
        }

        public ITriggerRuntimeConfig OnDeleting<TEntity>(Action<IDeletingEnvelopeEventArg<TEntity>> action)
        {
            if (action != null)
            {
                // Delegate type matches the cast in OnDeletingEnvelope.
                Action<DeletingEnvelopeTriggerArg<TEntity>> entryTrigger = (DeletingEnvelopeTriggerArg<TEntity> arg) =>
                {
                    IDeletingEnvelopeEventArg<TEntity> adaptedArg = new DeletingEventAdapter<TEntity>(arg);
                    action(adaptedArg);
                };
                // Kept under TriggerType.Deleting, which OnDeletingEnvelope reads.
                _triggerConfig.AddEnvelopeTrigger<TEntity>(TriggerType.Deleting, entryTrigger);
            }

            return this;
        }

        public ITriggerRuntimeConfig OnDeleted<TEntity>(Action<IDeletedEnvelopeEventArg<TEntity>> action)
        {
            if (action != null)
            {
                // Delegate type matches the cast in OnDeletedEnvelope.
                Action<DeletedEnvelopeTriggerArg<TEntity>> entryTrigger = (DeletedEnvelopeTriggerArg<TEntity> arg) =>
                {
                    IDeletedEnvelopeEventArg<TEntity> adaptedArg = new DeletedEventAdapter<TEntity>(arg);
                    action(adaptedArg);
                };
                // Kept under TriggerType.Deleted, which OnDeletedEnvelope reads.
                _triggerConfig.AddEnvelopeTrigger<TEntity>(TriggerType.Deleted, entryTrigger);
            }

            return this;
        }
    }
}
