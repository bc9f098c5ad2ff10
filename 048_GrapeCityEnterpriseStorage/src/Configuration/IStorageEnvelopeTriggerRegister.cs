/*
 * Registers per-entity callbacks for each stage of an envelope's insert, update, hard delete and
 * soft delete, with one hook before and one after each stage. Each method returns the register, so
 * registrations chain, and each stage passes its own argument type to the callback.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IStorageEnvelopeTriggerRegister
    {
        /// <summary>
        /// In the argument classes, -ing stages carry the live Envelope and -ed stages carry an
        /// EnvelopeSnapshot.
        /// </summary>
        IStorageEnvelopeTriggerRegister OnInserting<TEntity>(Action<InsertingEnvelopeTriggerArg<TEntity>> action);
        IStorageEnvelopeTriggerRegister OnInserted<TEntity>(Action<InsertedEnvelopeTriggerArg<TEntity>> action);
        IStorageEnvelopeTriggerRegister OnUpdating<TEntity>(Action<UpdatingEnvelopeTriggerArg<TEntity>> action);
        IStorageEnvelopeTriggerRegister OnUpdated<TEntity>(Action<UpdatedEnvelopeTriggerArg<TEntity>> action);
        IStorageEnvelopeTriggerRegister OnDeleting<TEntity>(Action<DeletingEnvelopeTriggerArg<TEntity>> action);
        IStorageEnvelopeTriggerRegister OnDeleted<TEntity>(Action<DeletedEnvelopeTriggerArg<TEntity>> action);
        IStorageEnvelopeTriggerRegister OnSoftDeleting<TEntity>(Action<SoftDeletingEnvelopeTriggerArg<TEntity>> action);
        IStorageEnvelopeTriggerRegister OnSoftDeleted<TEntity>(Action<SoftDeletedEnvelopeTriggerArg<TEntity>> action);
    }
}
