/*
 * Dispatches configured envelope triggers for an entity type when an envelope is being, or has
 * been, inserted, updated, deleted or soft-deleted. Handlers come from StorageTriggerConfig, keyed
 * first by entity type and then by trigger type, and are held as dynamic objects. Each On method
 * looks up the list for typeof(T) and its trigger type, wraps session and envelope in a matching
 * argument object, and calls every handler in list order. The "-ing" methods pass the attached
 * envelope as Envelope; the "-ed" methods pass a detached envelope as EnvelopeSnapshot.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class TriggerProvider : ITriggerProvider
    {
        /// <summary>
        /// Read on every dispatch rather than copied, so each lookup sees the dictionary contents
        /// at the moment of the call.
        /// </summary>
        private readonly StorageTriggerConfig _config;

        public TriggerProvider(StorageTriggerConfig config, IDataModelProvider modelProvider)
        {
            // Checks only the entity-type keys present at construction and throws
            // StorageConfigurationException if the model provider rejects any of them; an empty
            // trigger map passes.
            if (config.EnvelopeTriggers.Keys.Any(entityType => !modelProvider.IsEntityType(entityType)))
            {
                throw new StorageConfigurationException("Trying to set up trigger(s) on invalid entity type.");
            }

            _config = config;
        }

        public void OnInsertedEnvelope<T>(IStorageSession session, Envelope<T> detachedEnvelope)
        {
            // All three checks must pass: a missing entity type, a missing trigger kind or an
            // empty list skips building the argument and calls nothing.
            if (_config.EnvelopeTriggers.TryGetValue(typeof(T), out Dictionary<TriggerType, List<dynamic>> typedTriggers)
                && typedTriggers.TryGetValue(TriggerType.Inserted, out List<dynamic> triggerHandles)
                && triggerHandles.Any())
            {
                var triggerArg = new InsertedEnvelopeTriggerArg<T>()
                {
                    EnvelopeSnapshot = detachedEnvelope,
                    Session = session,
                };

                // Each handle is cast with "as" to the delegate for this trigger kind, so it must
                // have been stored as an Action of exactly that argument type. An exception from
                // one handler propagates out and the later handlers in the list do not run.
                triggerHandles.ForEach(a => (a as Action<InsertedEnvelopeTriggerArg<T>>)(triggerArg));
            }
        }

        /// <summary>
        /// Same lookup and dispatch as OnInsertedEnvelope, but for the Inserting kind, and the
        /// envelope is passed as Envelope rather than EnvelopeSnapshot.
        /// </summary>
        public void OnInsertingEnvelope<T>(IStorageSession session, Envelope<T> attachedEnvelope)
        {
            if (_config.EnvelopeTriggers.TryGetValue(typeof(T), out Dictionary<TriggerType, List<dynamic>> typedTriggers)
                && typedTriggers.TryGetValue(TriggerType.Inserting, out List<dynamic> triggerHandles)
                && triggerHandles.Any())
            {
                var triggerArg = new InsertingEnvelopeTriggerArg<T>()
                {
                    Envelope = attachedEnvelope,
                    Session = session,
                };

                triggerHandles.ForEach(a => (a as Action<InsertingEnvelopeTriggerArg<T>>)(triggerArg));
            }
        }

        /// <summary>
        /// Looks up the Updated kind and passes the detached envelope as EnvelopeSnapshot.
        /// </summary>
        public void OnUpdatedEnvelope<T>(IStorageSession session, Envelope<T> detachedEnvelope)
        {
            if (_config.EnvelopeTriggers.TryGetValue(typeof(T), out Dictionary<TriggerType, List<dynamic>> typedTriggers)
                && typedTriggers.TryGetValue(TriggerType.Updated, out List<dynamic> triggerHandles)
                && triggerHandles.Any())
            {
                var triggerArg = new UpdatedEnvelopeTriggerArg<T>()
                {
                    EnvelopeSnapshot = detachedEnvelope,
                    Session = session,
                };

                triggerHandles.ForEach(a => (a as Action<UpdatedEnvelopeTriggerArg<T>>)(triggerArg));
            }
        }

        /// <summary>
        /// Looks up the Updating kind; handlers receive the attached envelope as Envelope.
        /// </summary>
        public void OnUpdatingEnvelope<T>(IStorageSession session, Envelope<T> attachedEnvelope)
        {
            if (_config.EnvelopeTriggers.TryGetValue(typeof(T), out Dictionary<TriggerType, List<dynamic>> typedTriggers)
                && typedTriggers.TryGetValue(TriggerType.Updating, out List<dynamic> triggerHandles)
                && triggerHandles.Any())
            {
                var triggerArg = new UpdatingEnvelopeTriggerArg<T>()
                {
                    Envelope = attachedEnvelope,
                    Session = session,
                };

                triggerHandles.ForEach(a => (a as Action<UpdatingEnvelopeTriggerArg<T>>)(triggerArg));
            }
        }

        /// <summary>
        /// Looks up the Deleted kind and passes the detached envelope as EnvelopeSnapshot.
        /// </summary>
        public void OnDeletedEnvelope<T>(IStorageSession session, Envelope<T> detachedEnvelope)
        {
            if (_config.EnvelopeTriggers.TryGetValue(typeof(T), out Dictionary<TriggerType, List<dynamic>> typedTriggers)
                && typedTriggers.TryGetValue(TriggerType.Deleted, out List<dynamic> triggerHandles)
                && triggerHandles.Any())
            {
                var triggerArg = new DeletedEnvelopeTriggerArg<T>()
                {
                    EnvelopeSnapshot = detachedEnvelope,
                    Session = session,
                };

                triggerHandles.ForEach(a => (a as Action<DeletedEnvelopeTriggerArg<T>>)(triggerArg));
            }
        }

        /// <summary>
        /// Looks up the Deleting kind; handlers receive the attached envelope as Envelope.
        /// </summary>
        public void OnDeletingEnvelope<T>(IStorageSession session, Envelope<T> attachedEnvelope)
        {
            if (_config.EnvelopeTriggers.TryGetValue(typeof(T), out Dictionary<TriggerType, List<dynamic>> typedTriggers)
                && typedTriggers.TryGetValue(TriggerType.Deleting, out List<dynamic> triggerHandles)
                && triggerHandles.Any())
            {
                var triggerArg = new DeletingEnvelopeTriggerArg<T>()
                {
                    Envelope = attachedEnvelope,
                    Session = session,
                };

                triggerHandles.ForEach(a => (a as Action<DeletingEnvelopeTriggerArg<T>>)(triggerArg));
            }
        }

        /// <summary>
        /// Looks up the SoftDeleting kind. TriggerRuntimeConfig has no method that adds handlers of
        /// this kind.
        /// </summary>
        public void OnSoftDeletingEnvelope<T>(IStorageSession session, Envelope<T> attachedEnvelope)
        {
            if (_config.EnvelopeTriggers.TryGetValue(typeof(T), out Dictionary<TriggerType, List<dynamic>> typedTriggers)
                && typedTriggers.TryGetValue(TriggerType.SoftDeleting, out List<dynamic> triggerHandles)
                && triggerHandles.Any())
            {
                var triggerArg = new SoftDeletingEnvelopeTriggerArg<T>()
                {
                    Envelope = attachedEnvelope,
                    Session = session,
                };

                triggerHandles.ForEach(a => (a as Action<SoftDeletingEnvelopeTriggerArg<T>>)(triggerArg));
            }
        }

        /// <summary>
        /// Looks up the SoftDeleted kind and passes the detached envelope as EnvelopeSnapshot;
        /// TriggerRuntimeConfig has no method that adds handlers of this kind either.
        /// </summary>
        public void OnSoftDeletedEnvelope<T>(IStorageSession session, Envelope<T> detachedEnvelope)
        {
            if (_config.EnvelopeTriggers.TryGetValue(typeof(T), out Dictionary<TriggerType, List<dynamic>> typedTriggers)
                && typedTriggers.TryGetValue(TriggerType.SoftDeleted, out List<dynamic> triggerHandles)
                && triggerHandles.Any())
            {
                var triggerArg = new SoftDeletedEnvelopeTriggerArg<T>()
                {
                    EnvelopeSnapshot = detachedEnvelope,
                    Session = session,
                };

                triggerHandles.ForEach(a => (a as Action<SoftDeletedEnvelopeTriggerArg<T>>)(triggerArg));
            }
        }
    }
}
