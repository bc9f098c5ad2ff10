/*
 * Turns on soft deletion for an entity type, given either as a generic argument or as a Type.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IStorageDeletionPolicyConfigurator
    {
        IStorageDeletionPolicyConfigurator EnableSoftDeletion<TEntity>();
        IStorageDeletionPolicyConfigurator EnableSoftDeletion(Type entityType);
    }
}
