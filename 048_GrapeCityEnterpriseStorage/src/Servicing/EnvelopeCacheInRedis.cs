/*
 * Caches envelopes and their row access control lists in Redis as strings, and lets callers find
 * an envelope by a registered custom key instead of by its id. Envelopes are stored under
 * "env:{id}" and ACLs under "acl:{id}". SetEnvelope also writes one "envidmap:..." entry for each
 * custom key name registered for the entity type, mapping the computed key values to the envelope
 * id. A custom-key lookup reads that mapping, then the envelope, then checks the envelope against
 * the key values with the registered builders, and deletes the mapping when they no longer match.
 * Serializers and key registrations come from the shared option object, so an entity type must be
 * registered there before it is stored or read here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NewLife.Caching;
using NewLife.Serialization;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using System.Linq.Expressions;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Redis envelope cache.
    /// </summary>
    internal sealed class EnvelopeCacheInRedis : IEnvelopeCache
    {
        /// <summary>
        /// Shared configuration that supplies the per-type serializers, the custom-key
        /// registrations and the expiry passed to every Set.
        /// </summary>
        private readonly InRedisEnvelopeCacheOption _option;
        /// <summary>
        /// Client shared by every cache the provider creates; this class only reads, writes and
        /// removes string values through it.
        /// </summary>
        private readonly NewLife.Caching.Redis _redis;
        private readonly ILogger _logger;
        /// <summary>
        /// Per-instance scope that SupportCache asks whether a transaction is open.
        /// </summary>
        private readonly IEnvelopeCacheScope _scope;

        /// <param name="option">option of redis</param>
        /// <param name="scope">scope</param>
        /// <param name="redis">redis</param>
        public EnvelopeCacheInRedis(InRedisEnvelopeCacheOption option, IEnvelopeCacheScope scope, NewLife.Caching.Redis redis)
        {
            _option = option;
            _redis = redis;
            _scope = scope;
            // Falls back to a no-op logger when the option or its logger is null, so the trace
            // calls below need no null checks.
            _logger = _option?.Logger ?? NullLogger.Instance;
        }

        #region IEnvelopeCache for Storage

        /// <summary>
        /// Remove access control list of envelope from cache.
        /// </summary>
        /// <param name="envelopeId">Envelope id.</param>
        public void InvalidateACLs(string envelopeId)
        {
            // A null or empty id does nothing, so no key made of only the "acl:" prefix is
            // removed.
            if (!string.IsNullOrEmpty(envelopeId))
            {
                var key = GetAclCacheKey(envelopeId);
                _redis.Remove(key);
                _logger.LogTrace("Acl cache removed. Key is {@aclKey}.", key);
            }
        }

        /// <summary>
        /// Remove envelope from cache.
        /// </summary>
        /// <param name="envelopeId">Envelope id.</param>
        public void InvalidateEnvelope(string envelopeId)
        {
            if (!string.IsNullOrEmpty(envelopeId))
            {
                var key = GetEnvelopeCacheKey(envelopeId);
                _redis.Remove(key);
                _logger.LogTrace("Envelope cache removed. Key is {@envKey}.", key);
            }
        }

        /// <summary>
        /// Get envelope access control list from cache.
        /// </summary>
        /// <param name="envelopeId">Envelope id.</param>
        /// <param name="aclList">Envelope access control list.</param>
        /// <returns>Return true if found this control list.</returns>
        public bool TryGetACLs(string envelopeId, out IReadOnlyList<IRowAcl> aclList)
        {
            // The out value is set to null first, so every false return leaves it null.
            aclList = null;
            if (string.IsNullOrEmpty(envelopeId))
            {
                return false;
            }
            var key = GetAclCacheKey(envelopeId);

            // A missing key and a stored empty string both count as a miss.
            if (_redis.TryGetValue<string>(key, out var aclJson) && !string.IsNullOrEmpty(aclJson))
            {
                // The JSON is read back as the private ACL class, because the deserializer needs a
                // concrete type rather than the interface.
                aclList = DeserializeACL(aclJson);
                _logger.LogTrace("ACL list of envelope was retrieved from cache. Key is {@aclCacheKey}.", key);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get envelope from cache.
        /// </summary>
        /// <typeparam name="TEntity">Type of envelope.</typeparam>
        /// <param name="envelopeId">Envelope id.</param>
        /// <param name="envelope">Envelope.</param>
        /// <param name="replicationRequired">Whether or not to copy <see cref="Envelope{TEntity}"/> within the cache.</param>
        /// <returns>Return true if found this envelope.</returns>
        public bool TryGetEnvelope<TEntity>(string envelopeId, out Envelope<TEntity> envelope, bool replicationRequired = false)
        {
            envelope = null;
            if (string.IsNullOrEmpty(envelopeId))
            {
                return false;
            }
            var key = GetEnvelopeCacheKey(envelopeId);

            if (_redis.TryGetValue(key, out string json) && !string.IsNullOrEmpty(json))
            {
                // Item2 of the pair registered for TEntity is the deserializer; the dictionary
                // indexer throws KeyNotFoundException when TEntity was never registered through
                // the option's For.
                envelope = _option.Serializers[typeof(TEntity)].Item2.Invoke(json) as Envelope<TEntity>;
                _logger.LogTrace("Envelope was retrieved from cache. Key is {@envelopeCacheKey}.", key);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Put access control list into cache.
        /// </summary>
        /// <param name="envelopeId">Envelope id.</param>
        /// <param name="aclList">Access control list to cache.</param>
        public void SetACLs(string envelopeId, IReadOnlyList<IRowAcl> aclList)
        {
            // A null list is skipped, but an empty list is stored as its JSON form and later read
            // back as a hit.
            if (string.IsNullOrEmpty(envelopeId) || aclList == null)
            {
                return;
            }

            var json = SerializeACL(aclList);
            var key = GetAclCacheKey(envelopeId);
            // The expiry is given in seconds from the option, 180 unless it has been changed.
            _redis.Set(key, json, _option.SlidingExpiryTimeoutInSeconds);
            _logger.LogTrace("ACL list was put into cache. Key is {@key}, Size is {@size}.", key, json.Length);
        }

        /// <summary>
        /// Put envelope into cache.
        /// </summary>
        /// <typeparam name="TEntity">Type of envelope.</typeparam>
        /// <param name="envelope">Envelope to cache.</param>
        /// <param name="replicationRequired">Whether or not to copy <see cref="Envelope{TEntity}"/> within the cache.</param>
        public void SetEnvelope<TEntity>(Envelope<TEntity> envelope, bool replicationRequired = false)
        {
            if (envelope == null || string.IsNullOrEmpty(envelope.Id))
            {
                return;
            }

            string envelopeId = envelope.Id;
            // Item1 of the registered pair is the serializer; as with reading, TEntity must
            // already have a serializer pair.
            var json = _option.Serializers[typeof(TEntity)].Item1.Invoke(envelope);
            var key = GetEnvelopeCacheKey(envelopeId);
            _redis.Set(key, json, _option.SlidingExpiryTimeoutInSeconds);
            _logger.LogTrace("Envelope was put into cache. Key is {@key}, Size is {@size}.", key, json.Length);

            // Requires an entry for TEntity in Registrations; otherwise the indexer throws, after
            // the envelope itself has already been written.
            var customRegs = _option.Registrations[typeof(TEntity)];
            foreach (var item in customRegs)
            {
                // Each custom key name maps to an ordered array of builders, and each builder
                // computes one value from the envelope, so a key with two builders yields two
                // values that are joined with "." in the map key.
                var values = item.Value.Select(b => b.FuncComputeKeyValue(envelope)).ToArray();
                // The map holds only the id; the envelope stays under its own "env:" key, so the
                // two entries are set and expire separately.
                SetEnvelopeId<TEntity>(item.Key, values, envelopeId);
            }
        }

        #endregion IEnvelopeCache for Storage

        #region IEnvelopeCache for developers

        /// <summary>
        /// Whether support to cache.
        /// </summary>
        public bool SupportCache<TEntity>()
        {
            // Caching by plain id counts as supported only when "Id" is registered as a custom key
            // name for the entity.
            return SupportCache<TEntity>("Id");
        }

        /// <summary>
        /// Whether support to cache.
        /// </summary>
        public bool SupportCache<TEntity>(string keyName)
        {
            // Inside a transaction this reports false whatever is registered.
            if (_scope.IsInTransaction())
            {
                return false;
            }

            if (_option.Registrations.TryGetValue(typeof(TEntity), out var customKeys) &&
            customKeys.ContainsKey(keyName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get envelope from cache by custom key.
        /// </summary>
        /// <typeparam name="TEntity">Entity type.</typeparam>
        /// <param name="keyName">Custom key name.</param>
        /// <param name="keyValue">Custom key value.</param>
        /// <param name="envelope">Envelope.</param>
        /// <returns>Return true if found this envelope.</returns>
        public bool TryGetEnvelope<TEntity>(string keyName, string keyValue, out Envelope<TEntity> envelope)
        {
            envelope = null;
            // Three steps: key value to id through the map, id to envelope, then a check that the
            // envelope still has this key value.
            if (TryGetEnvelopeId<TEntity>(keyName, keyValue, out var envelopeId))
            {
                if (TryGetEnvelope<TEntity>(envelopeId, out var envelopeTemp, false))
                {
                    // Only the first builder is used, which suits a one-builder key: SetEnvelope
                    // writes "...:v:A" for the values ["A"], the same string the single-value key
                    // method builds for "A".
                    if (_option.Registrations[typeof(TEntity)][keyName][0].FuncEqualsTo(envelopeTemp, keyValue))
                    {
                        envelope = envelopeTemp;
                        return true;
                    }
                    else
                    {
                        //remove mapping
                        var keyEnvidMap = GetEnvelopeIdMapCacheKey<TEntity>(keyName, keyValue);
                        // The mapping points at an envelope whose key value no longer matches, so
                        // it is deleted and the call reports a miss; when the envelope itself is
                        // not cached, the mapping is left in place.
                        _redis.Remove(keyEnvidMap);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Get envelope from cache by custom key.
        /// </summary>
        /// <typeparam name="TEntity">Entity type.</typeparam>
        /// <param name="keyName">Custom key name.</param>
        /// <param name="keyValues">Custom key values.</param>
        /// <param name="envelope">Envelope.</param>
        /// <returns>Return true if found this envelope.</returns>
        public bool TryGetEnvelope<TEntity>(string keyName, string[] keyValues, out Envelope<TEntity> envelope)
        {
            envelope = null;
            if (TryGetEnvelopeId<TEntity>(keyName, keyValues, out var envelopeId))
            {
                if (TryGetEnvelope<TEntity>(envelopeId, out var envelopeTemp, false))
                {
                    var builders = _option.Registrations[typeof(TEntity)][keyName];
                    // A value count that differs from the builder count is a miss, and the mapping
                    // is kept.
                    if (keyValues.Length != builders.Length)
                    {
                        return false;
                    }

                    for (int i = 0; i < builders.Length; i++)
                    {
                        // Each value is compared with the builder at the same index, and the first
                        // mismatch deletes the mapping.
                        if (!builders[i].FuncEqualsTo<TEntity>(envelopeTemp, keyValues[i]))
                        {
                            //remove mapping
                            var keyEnvidMap = GetEnvelopeIdMapCacheKey<TEntity>(keyName, keyValues);
                            _redis.Remove(keyEnvidMap);
                            return false;
                        }
                    }

                    envelope = envelopeTemp;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get envelope predicate expression by custom key.
        /// </summary>
        /// <param name="keyName">Custom key name.</param>
        /// <param name="keyValue">Custom key value.</param>
        /// <returns>Return predicate expression of the mapped EnvelopeCharacterEquationBuilder instance.</returns>
        /// <exception cref="StorageInternalException">Throw exception if keyName has not been registered.</exception>
        public Expression<Func<Envelope<TEntity>, bool>> GetEnvelopeKeyValueExpression<TEntity>(string keyName, string keyValue)
        {
            // Same lookup as SupportCache, but it also needs a non-empty builder array, because
            // the expression comes from builders[0].
            if (_option.Registrations.TryGetValue(typeof(TEntity), out var customKeys) &&
            customKeys.TryGetValue(keyName, out var builders) &&
            builders.Length != 0)
            {
                return builders[0].GetPredicateExpression<TEntity>(keyValue);
            }
            _logger.LogError("[Custom envelope cache] Given keyName {@keyName} is not registered on entity type {@entityType}.", keyName, typeof(TEntity).Name);
            throw new StorageInternalException($"Given keyName {keyName} is not registered on entity type {typeof(TEntity).Name}.");
        }

        /// <summary>
        /// Get envelope predicate expressions by custom key.
        /// </summary>
        /// <param name="keyName">Custom key name.</param>
        /// <param name="keyValues">Custom key values.</param>
        /// <returns>Return predicate expressions of the mapped EnvelopeCharacterEquationBuilder instances.</returns>
        /// <exception cref="StorageInternalException">Throw exception if keyName has not been registered.</exception>
        public Expression<Func<Envelope<TEntity>, bool>>[] GetEnvelopeKeyValueExpression<TEntity>(string keyName, string[] keyValues)
        {
            if (_option.Registrations.TryGetValue(typeof(TEntity), out var customKeys) &&
            customKeys.TryGetValue(keyName, out var builders) &&
            builders.Length != 0)
            {
                // Values pair with builders by index, so the lengths must match; for example, two
                // builders with one value throws here.
                if (builders.Length != keyValues.Length)
                {
                    throw new StorageInternalException("Fetch() parameter array length error");
                }

                return builders.Select((builder, i) => builder.GetPredicateExpression<TEntity>(keyValues[i])).ToArray();
            }
            _logger.LogError("[Custom envelope cache] Given keyName {@keyName} is not registered on entity type {@entityType}.", keyName, typeof(TEntity).Name);
            throw new StorageInternalException($"Given keyName {keyName} is not registered on entity type {typeof(TEntity).Name}.");
        }

        #endregion IEnvelopeCache for developers

        #region private method

        #region cache-key
        private static string GetAclCacheKey(string envelopeId)
        {
            return "acl:" + envelopeId;
        }

        private static string GetEnvelopeCacheKey(string envelopeId)
        {
            return "env:" + envelopeId;
        }

        /// <summary>
        /// Map key for one value; for example, entity type Order, key name "Code" and value "X"
        /// give "envidmap:t:Order:k:Code:v:X", using the type's short Name.
        /// </summary>
        private static string GetEnvelopeIdMapCacheKey<TEntity>(string key, string value)
        {
            return $"envidmap:t:{typeof(TEntity).Name}:k:{key}:v:{value}";
        }

        /// <summary>
        /// Values are joined with "."; for example, ["A","B"] gives "...:k:Code:v:A.B", and a
        /// one-element array gives the same key as the single-value overload.
        /// </summary>
        private static string GetEnvelopeIdMapCacheKey<TEntity>(string key, string[] values)
        {
            return $"envidmap:t:{typeof(TEntity).Name}:k:{key}:v:{string.Join(".", values)}";
        }
        #endregion cache-key

        #region serialize method
        private static string SerializeACL(IReadOnlyList<IRowAcl> aclList)
        {
            return JsonHelper.ToJson(aclList);
        }

        private static IReadOnlyList<IRowAcl> DeserializeACL(string json)
        {
            return JsonHelper.ToJsonEntity<ACL[]>(json).ToList();
        }
        #endregion serialize method

        #region cache-operate
        private void SetEnvelopeId<TEntity>(string keyName, string[] keyValues, string envelopeId)
        {
            // An empty key name or id writes nothing; the key values are not checked and are
            // joined as they are.
            if (string.IsNullOrEmpty(keyName) ||
            string.IsNullOrEmpty(envelopeId))
            {
                return;
            }

            var key = GetEnvelopeIdMapCacheKey<TEntity>(keyName, keyValues);
            _redis.Set(key, envelopeId, _option.SlidingExpiryTimeoutInSeconds);
            _logger.LogTrace("Envelope id map was put into cache. Key is {@key}.", key);
        }

        private bool TryGetEnvelopeId<TEntity>(string keyName, string keyValue, out string envelopeId)
        {
            envelopeId = null;
            if (string.IsNullOrEmpty(keyName))
            {
                return false;
            }

            var key = GetEnvelopeIdMapCacheKey<TEntity>(keyName, keyValue);

            // An empty stored id counts as a miss, like a missing key.
            if (_redis.TryGetValue(key, out string envId)
            && !string.IsNullOrEmpty(envId))
            {
                envelopeId = envId;
                _logger.LogTrace("Envelope id map was retrieved from cache. Key is {@envelopeIdMapCacheKey}", key);
                return true;
            }

            return false;
        }

        private bool TryGetEnvelopeId<TEntity>(string keyName, string[] keyValues, out string envelopeId)
        {
            envelopeId = null;
            if (string.IsNullOrEmpty(keyName))
            {
                return false;
            }

            var key = GetEnvelopeIdMapCacheKey<TEntity>(keyName, keyValues);

            if (_redis.TryGetValue(key, out string envId)
            && !string.IsNullOrEmpty(envId))
            {
                envelopeId = envId;
                _logger.LogTrace("Envelope id map was retrieved from cache. Key is {@envelopeIdMapCacheKey}", key);
                return true;
            }

            return false;
        }
        #endregion cache-operate

        #endregion private method

        /// <summary>
        /// Concrete IRowAcl type that DeserializeACL fills from the cached JSON.
        /// </summary>
        private class ACL : IRowAcl
        {
            public string Role { get; set; }
            public sbyte Read { get; set; }
            public sbyte Update { get; set; }
            public sbyte Delete { get; set; }
            public sbyte Execute { get; set; }
            public sbyte ChangePermission { get; set; }
        }
    }
}
