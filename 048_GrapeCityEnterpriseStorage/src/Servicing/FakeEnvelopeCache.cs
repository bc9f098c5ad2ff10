/*
 * Implements the cache interface without storing anything: every read misses with a null result,
 * every write and invalidation does nothing, and SupportCache always returns false. Only
 * GetEnvelopeKeyValueExpression does work. It reads the registrations in FakeEnvelopeCacheOption,
 * so callers can still build query predicates for registered key names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// 空白的卡片缓存实现，不真正缓存任何东西。
    /// </summary>
    internal sealed class FakeEnvelopeCache : IEnvelopeCache
    {
        /// <summary>
        /// 选项。
        /// </summary>
        private readonly FakeEnvelopeCacheOption _option;

        /// <summary>
        /// The option is used only for the key registrations read by the predicate builders.
        /// </summary>
        public FakeEnvelopeCache(FakeEnvelopeCacheOption option)
        {
            _option = option;
        }

        public void InvalidateACLs(string envelopeId)
        {
            //no-op
        }

        public void InvalidateEnvelope(string envelopeId)
        {
            //no-op
        }

        /// <summary>
        /// Always a miss, so callers always go on to their own source.
        /// </summary>
        public bool TryGetACLs(string envelopeId, out IReadOnlyList<IRowAcl> aclList)
        {
            aclList = null;
            return false;
        }

        /// <summary>
        /// A miss whatever the replication flag.
        /// </summary>
        public bool TryGetEnvelope<TEntity>(string envelopeId, out Envelope<TEntity> envelope,
            bool replicationRequired = false)
        {
            envelope = null;
            return false;
        }

        public void SetACLs(string envelopeId, IReadOnlyList<IRowAcl> aclList)
        {
            //no-op
        }

        public void SetEnvelope<TEntity>(Envelope<TEntity> envelope, bool replicationRequired = false)
        {
            //no-op
        }

        /// <summary>
        /// Returning false for every type lets callers skip the cache entirely.
        /// </summary>
        public bool SupportCache<TEntity>()
        {
            return false;
        }

        public bool SupportCache<TEntity>(string keyName)
        {
            return false;
        }

        /// <summary>
        /// Same lookup as the in-memory cache, but without logging: the first builder makes the
        /// predicate, and an unregistered type or key throws StorageInternalException.
        /// </summary>
        public Expression<Func<Envelope<TEntity>, bool>> GetEnvelopeKeyValueExpression<TEntity>(
            string keyName, string keyValue)
        {
            if (_option.Registrations.TryGetValue(typeof(TEntity), out var keyValueBuilders))
                if (keyValueBuilders.TryGetValue(keyName, out var builders) && builders.Length >= 1)
                {
                    return builders[0].GetPredicateExpression<TEntity>(keyValue);
                }
            throw new StorageInternalException($"Given keyName {keyName} is not registered on entity type {typeof(TEntity).Name}.");
        }

        public Expression<Func<Envelope<TEntity>, bool>>[] GetEnvelopeKeyValueExpression<TEntity>(
            string keyName, string[] keyValues)
        {
            if (_option.Registrations.TryGetValue(typeof(TEntity), out var keyValueBuilders))
                if (keyValueBuilders.TryGetValue(keyName, out var builders) && builders.Length >= 1)
                {
                    // One value is needed per builder, as in the in-memory cache.
                    if (builders.Length != keyValues.Length)
                        throw new StorageInternalException("Fetch() parameter array length error");

                    return builders.Select((builder, i) => builder.GetPredicateExpression<TEntity>(keyValues[i])).ToArray();
                }
            throw new StorageInternalException($"Given keyName {keyName} is not registered on entity type {typeof(TEntity).Name}.");
        }

        /// <summary>
        /// Keyed reads also always miss, with no map lookup.
        /// </summary>
        public bool TryGetEnvelope<TEntity>(string keyName, string keyValue, out Envelope<TEntity> envelope)
        {
            envelope = null;
            return false;
        }

        public bool TryGetEnvelope<TEntity>(string keyName, string[] keyValues, out Envelope<TEntity> envelope)
        {
            envelope = null;
            return false;
        }
    }
}
