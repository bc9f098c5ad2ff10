/*
 * Lets callers register soft-deletion callbacks that take public event-argument interfaces, by
 * wrapping each callback in an action over the internal trigger argument and adding it to the
 * shared StorageTriggerConfig taken from the storage's internal services. Each registration method
 * builds a small adapter per event that copies the session and envelope out of the internal
 * argument, then returns the same instance so registrations can be chained.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;

using Microsoft.Extensions.DependencyInjection;

using System;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class SoftDeletionTriggerRuntimeConfig : ISoftDeletionTriggerRuntimeConfig
    {
        /// <summary>
        /// Resolved once at construction, so all registrations from this instance go into the same
        /// trigger configuration that the container supplies.
        /// </summary>
        private readonly StorageTriggerConfig _triggerConfig;

        public SoftDeletionTriggerRuntimeConfig(IServiceProvider storageInternalServices)
        {
            _triggerConfig = storageInternalServices.GetRequiredService<StorageTriggerConfig>();
        }


        public ISoftDeletionTriggerRuntimeConfig OnSoftDeleted<TEntity>(Action<ISoftDeletedEnvelopeEventArg<TEntity>> action)
        {
            // A null callback registers nothing but still returns this, so a chain of calls
            // continues without an exception.
            if (action is not null)
            {
                Action<SoftDeletedEnvelopeTriggerArg<TEntity>> actionConfigured =
                    (SoftDeletedEnvelopeTriggerArg<TEntity> arg) =>
                    {
                        // A new adapter is built on each trigger firing, copying Session and
                        // EnvelopeSnapshot from that firing's argument, so the callback only sees
                        // the public interface.
                        action(new SoftDeletedEventAdapter<TEntity>(arg));
                    };

                this._triggerConfig.AddEnvelopeTrigger<TEntity>(TriggerType.SoftDeleted, actionConfigured);
            }
            return this;
        }

        public ISoftDeletionTriggerRuntimeConfig OnSoftDeleting<TEntity>(Action<ISoftDeletingEnvelopeEventArg<TEntity>> action)
        {
            if (action is not null)
            {
                Action<SoftDeletingEnvelopeTriggerArg<TEntity>> actionConfigured =
                    (SoftDeletingEnvelopeTriggerArg<TEntity> arg) =>
                    {
                        action(new SoftDeletingEventAdapter<TEntity>(arg));
                    };

                this._triggerConfig.AddEnvelopeTrigger<TEntity>(TriggerType.Deleting, actionConfigured);
            }
            return this;
        }


        /// <summary>
        /// Exposes the snapshot of the envelope after soft deletion together with the session that
        /// performed it.
        /// </summary>
        class SoftDeletedEventAdapter<TEntity> : ISoftDeletedEnvelopeEventArg<TEntity>
        {
            public IStorageSession Session { get; }

            public Envelope<TEntity> EnvelopeSnapshot { get; }

            public SoftDeletedEventAdapter(SoftDeletedEnvelopeTriggerArg<TEntity> arg)
            {
                Session = arg.Session;
                EnvelopeSnapshot = arg.EnvelopeSnapshot;
            }
        }

        /// <summary>
        /// Exposes the envelope being soft deleted together with the session, read from the
        /// argument at construction.
        /// </summary>
        class SoftDeletingEventAdapter<TEntity> : ISoftDeletingEnvelopeEventArg<TEntity>
        {
            public IStorageSession Session { get; }

            public Envelope<TEntity> Envelope { get; }

            public SoftDeletingEventAdapter(SoftDeletingEnvelopeTriggerArg<TEntity> arg)
            {
                Session = arg.Session;
                Envelope = arg.Envelope;
            }
        }
    }
}
