/*
 * Records which entity types have soft deletion switched on. Registering a type again has no
 * effect, and lookups match the exact Type, so a derived type is not covered by its base type's
 * entry.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    internal class StorageDeletionPolicyConfig
    {
        private HashSet<Type> _entityTypes = new HashSet<Type>();

        public void EnableSoftDelete(Type entityType)
        {
            _entityTypes.Add(entityType);
        }

        public bool SupportSoftDelete(Type entityType)
        {
            return _entityTypes.Contains(entityType);
        }

        public bool SupportSoftDelete<TEntity>()
        {
            return _entityTypes.Contains(typeof(TEntity));
        }
    }
}
