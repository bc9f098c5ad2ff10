/*
 * Records entity types to exclude from attachment caching through chained DisableAttachmentCache
 * calls.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Storage.Extension
{
    public class StorageAttachmentCacheOption
    {
        public IReadOnlyCollection<Type> DisableCacheTypes => _disableCaches;

        /// <summary>
        /// It is a set, so disabling the same type twice keeps one entry.
        /// </summary>
        private HashSet<Type> _disableCaches = new HashSet<Type>();

        public StorageAttachmentCacheOption DisableAttachmentCache<TEntity>()
        {
            _disableCaches.Add(typeof(TEntity));
            return this;
        }
    }
}
