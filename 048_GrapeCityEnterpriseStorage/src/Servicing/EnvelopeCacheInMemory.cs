/*
 * Caches envelopes, their ACL lists, and maps from registered key values to envelope IDs, all in
 * the MemoryCache passed to the constructor, with three key prefixes keeping the kinds apart.
 * SetEnvelope stores the envelope under its ID and then, for each key name registered for the
 * entity type, stores a map entry from the computed key values to that ID. Keyed lookups follow a
 * map entry to an ID, load the envelope by ID, and re-check the values, removing the map entry if
 * the envelope no longer matches. Each entry carries an estimated Size so the cache's size limit
 * can evict, and eviction callbacks log a capacity warning at most once a minute. SupportCache
 * reports no support while the scope is in a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// 基于 MemoryCache 的缓存提供程序。
    /// </summary>
    internal sealed class EnvelopeCacheInMemory : IEnvelopeCache
    {
        #region 常量

        /// <summary>
        /// ACL 项目的预估缓存尺寸。
        /// </summary>
        private const long ACL_ENTRY_SIZE = 128;// bytes

        /// <summary>
        /// 缓存的卡片的平均预估大小。
        /// </summary>
        private const long APPROXIMATE_ENVELOPE_SIZE = 1024;// bytes

        /// <summary>
        /// 卡片 ID 映射项目的缓存尺寸，卡片 ID 通常是 Guid，其长度是 32 个字符，其他字符产生更长的 ID 值，
        /// 为方便统计，我们将卡片 ID 的长度按 32 计算。
        /// </summary>
        private const long ENVELOPE_ID_SIZE = 32;// bytes

        #endregion

        #region 成员字段

        /// <summary>
        /// 缓存选项，在缓存卡片时定义卡片的缓存时限。
        /// </summary>
        private readonly MemoryCacheEntryOptions _sharedEnvelopeEntryOption;

        /// <summary>
        /// 卡片 ID 的映射项缓存选项
        /// </summary>
        private readonly MemoryCacheEntryOptions _sharedEnvelopeIdEntryOption;

        /// <summary>
        /// 用于缓存卡片以及相关数据的缓存对象。
        /// </summary>
        private readonly MemoryCache _memCache;

        /// <summary>
        /// 编排服务关联的数据库链接的状态
        /// </summary>
        private readonly IEnvelopeCacheScope _scope;

        /// <summary>
        /// 基于内存的缓存选项。
        /// </summary>
        private readonly InMemoryEnvelopeCacheOption _option;

        /// <summary>
        /// 日志记录器。
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// 最近一次容量预警日志的时间。
        /// </summary>
        private DateTime _lastCapacityWarning = DateTime.MinValue;

        #endregion

        #region 构造函数

        /// <summary>
        /// Builds the two shared entry options once per instance, so every envelope entry and every
        /// ID map entry gets the same sliding expiry and fixed size. ACL entries get fresh options
        /// in SetACLs because their size depends on the list length. The option must be non-null,
        /// since its SlidingExpiryTimeout is read below.
        /// </summary>
        public EnvelopeCacheInMemory(
            InMemoryEnvelopeCacheOption option,
            MemoryCache memCache,
            IEnvelopeCacheScope scope)
        {
            _option = option;
            _memCache = memCache;
            _scope = scope;
            // When the option supplies no logger, NullLogger is used and log output is discarded.
            _logger = _option?.Logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;

            // 创建卡片缓存的默认选项
            _sharedEnvelopeEntryOption = new MemoryCacheEntryOptions()
            {
                SlidingExpiration = _option.SlidingExpiryTimeout,
                // 卡片平均占用的尺寸都按1KB来估算
                Size = APPROXIMATE_ENVELOPE_SIZE
            };
            // The callback runs for every removal reason, including expiry, explicit Remove and
            // replacement by a later Set on the same key, and each one is logged at trace level.
            // Only Capacity evictions can raise the warning.
            _sharedEnvelopeEntryOption.RegisterPostEvictionCallback((k, _, reason, __) =>
            {
                _logger.LogTrace("Envelope was removed from cache. Key is {@k}, Reason is {@reason}.", k, reason);
                // Throttles the warning to once a minute. If the last warning was 40 seconds ago,
                // nothing is logged; at 61 seconds the warning is logged and the timestamp is
                // reset. The field starts at DateTime.MinValue, so the first capacity eviction
                // always warns.
                if (reason == EvictionReason.Capacity)
                    if ((DateTime.Now - _lastCapacityWarning).TotalMinutes >= 1)
                    {
                        // The same timestamp is shared with the ID map and ACL callbacks, so one
                        // throttle covers all three kinds of entry.
                        _lastCapacityWarning = DateTime.Now;
                        _logger.LogWarning("Envelope cache is full. " +
                            "Please increase envelope cache size to avoid possible performance degradation.");
                    }
            });

            // 卡片 ID 映射缓存的默认选项
            _sharedEnvelopeIdEntryOption = new MemoryCacheEntryOptions()
            {
                SlidingExpiration = _option.SlidingExpiryTimeout,
                Size = ENVELOPE_ID_SIZE
            };
            // Gives ID map evictions their own trace message but applies the same capacity
            // throttle as envelope evictions.
            _sharedEnvelopeIdEntryOption.RegisterPostEvictionCallback((k, _, reason, __) =>
            {
                _logger.LogTrace("Envelope id map removed from cache. Key is {@k}, Reason is {@reason}.", k, reason);
                if (reason == EvictionReason.Capacity)
                    if ((DateTime.Now - _lastCapacityWarning).TotalMinutes >= 1)
                    {
                        _lastCapacityWarning = DateTime.Now;
                        _option.Logger.LogWarning("Envelope cache is full. " +
                            "Please increase envelope cache size to avoid possible performance degradation.");
                    }
            });
        }

        #endregion

        #region IEnvelopeCache members

        /// <summary>
        /// Removes only the ACL entry; the envelope and its ID maps stay. A null or empty ID does
        /// nothing.
        /// </summary>
        public void InvalidateACLs(string envelopeId)
        {
            if (!string.IsNullOrEmpty(envelopeId))
                _memCache.Remove(GetAclCacheKey(envelopeId));
        }

        /// <summary>
        /// Removes only the envelope entry. ID map entries that point to this ID remain, so a keyed
        /// lookup misses at the envelope step and returns false.
        /// </summary>
        public void InvalidateEnvelope(string envelopeId)
        {
            if (!string.IsNullOrEmpty(envelopeId))
                _memCache.Remove(GetEnvelopeCacheKey(envelopeId));
        }

        public bool TryGetACLs(string envelopeId, out IReadOnlyList<IRowAcl> aclList)
        {
            // Set first, so every false return leaves the out value null.
            aclList = null;

            if (string.IsNullOrEmpty(envelopeId))
                return false;

            string cacheKey = GetAclCacheKey(envelopeId);
            // A stored list that is empty still counts as a hit, because only null is rejected.
            if (_memCache.TryGetValue(cacheKey, out IReadOnlyList<IRowAcl> list))
                if (list != null)
                {
                    aclList = list;
                    _logger.LogTrace("ACL list of envelope was retrieved from cache. Key is {@aclCacheKey}.", cacheKey);
                    return true;
                }
            return false;
        }

        public bool TryGetEnvelope<TEntity>(string envelopeId, out Envelope<TEntity> envelope, bool replicationRequired = false)
        {
            envelope = null;

            if (string.IsNullOrEmpty(envelopeId))
                return false;

            string cacheKey = GetEnvelopeCacheKey(envelopeId);
            // The typed read succeeds only when the stored object is an Envelope<TEntity>.
            if (_memCache.TryGetValue(cacheKey, out Envelope<TEntity> card))
                if (card != null)
                {
                    // With replication, the caller gets a new envelope whose Value went through
                    // the replicator registered for TEntity, so changes to it do not reach the
                    // cached instance. A non-null Value needs a replicator registered for TEntity;
                    // otherwise the dictionary lookup throws.
                    if (replicationRequired)
                        envelope = new Envelope<TEntity>()
                        {
                            AttachmentId = card.AttachmentId,
                            Created = card.Created,
                            CreatedBy = card.CreatedBy,
                            Id = card.Id,
                            Modified = card.Modified,
                            ModifiedBy = card.ModifiedBy,
                            Value = card.Value is null ?
                                default : (TEntity)(_option.EntityReplicators[typeof(TEntity)](card.Value)),
                            Version = card.Version
                        };
                    else
                        envelope = card;

                    _logger.LogTrace("Envelope was retrieved from cache. Key is {@envelopeCacheKey}.", cacheKey);
                    return true;
                }

            return false;
        }

        public void SetACLs(string envelopeId, IReadOnlyList<IRowAcl> aclList)
        {
            // A null list is not stored. An empty list is stored with Size 0.
            if (string.IsNullOrEmpty(envelopeId) || aclList is null)
                return;

            // The size scales with the list, for example 5 ACLs give 5 × 128 = 640.
            MemoryCacheEntryOptions aclEntryOption = new MemoryCacheEntryOptions()
            {
                SlidingExpiration = _option.SlidingExpiryTimeout,
                Size = aclList.Count * ACL_ENTRY_SIZE // ACL项目尺寸进行缓存尺寸自定义
            };
            // A new callback is attached on each call, since these options are not shared.
            aclEntryOption.RegisterPostEvictionCallback((k, _, reason, __) =>
            {
                _logger.LogTrace("ACL list was removed from cache. Key is {@k}, Reason is {@reason}.", k, reason);
                if (reason == EvictionReason.Capacity)
                    if ((DateTime.Now - _lastCapacityWarning).TotalMinutes >= 1)
                    {
                        _lastCapacityWarning = DateTime.Now;
                        _logger.LogWarning("Envelope cache is full. " +
                            "Please increase envelope cache size to avoid possible performance degradation.");
                    }
            });

            string cacheKey = GetAclCacheKey(envelopeId);
            // Set replaces any earlier list under the same key, and the old entry's callback fires
            // with reason Replaced.
            _memCache.Set(cacheKey, aclList, aclEntryOption);
            _logger.LogTrace("ACL list was put into cache. Key is {@key}, Size is {@size}.", cacheKey, aclList.Count * ACL_ENTRY_SIZE);
        }

        public void SetEnvelope<TEntity>(Envelope<TEntity> envelope, bool replicationRequired = false)
        {
            if (envelope is null || string.IsNullOrEmpty(envelope.Id))
                return;

            string envelopeId = envelope.Id;

            // With replication, the cache keeps its own copy, so later changes the caller makes to
            // envelope.Value are not seen by readers.
            Envelope<TEntity> cachedEnvelope = replicationRequired ?
                new Envelope<TEntity>()
                {
                    AttachmentId = envelope.AttachmentId,
                    Created = envelope.Created,
                    CreatedBy = envelope.CreatedBy,
                    Id = envelope.Id,
                    Modified = envelope.Modified,
                    ModifiedBy = envelope.ModifiedBy,
                    Value = envelope.Value is null ?
                        default : (TEntity)(_option.EntityReplicators[typeof(TEntity)](envelope.Value)),
                    Version = envelope.Version
                } :
                envelope;

            string cacheKey = GetEnvelopeCacheKey(envelopeId);
            // The envelope is stored before its ID maps, so a map entry that was just written
            // already finds its envelope.
            _memCache.Set(cacheKey, cachedEnvelope, _sharedEnvelopeEntryOption);
            _logger.LogTrace("Envelope was put into cache. Key is {@key}.", cacheKey);

            // 卡片缓存成功后，记录各键值对于卡片的映射关系，便于后续查询。
            foreach (var pair in _option.Registrations[typeof(TEntity)])
            {
                // Each builder registered under the key name computes one value from the caller's
                // envelope, in order. Two builders yielding "A" and "7" give the map key suffix
                // "v:A.7". A single-builder key gives "v:A", the same key the string overload of
                // GetEnvelopeIdMapCacheKey builds. TEntity must be registered, because the
                // Registrations indexer above throws otherwise.
                string[] keyValues = pair.Value.Select(b => b.FuncComputeKeyValue(envelope)).ToArray();
                SetEnvelopeId<TEntity>(pair.Key, keyValues, envelopeId);
            }
        }

        public bool SupportCache<TEntity>()
        {
            // Uses the key name "Id", which must itself be registered for the type to count as
            // supported.
            return SupportCache<TEntity>("Id");
        }

        public bool SupportCache<TEntity>(string keyName)
        {
            // Inside a transaction the cache reports no support for any type or key.
            if (_scope.IsInTransaction())
                return false;

            return _option.Registrations.TryGetValue(typeof(TEntity), out var entityRegistration) &&
                   entityRegistration.ContainsKey(keyName);
        }

        /// <summary>
        /// Returns the predicate from the first builder registered under keyName. It logs and
        /// throws StorageInternalException when the type or key is not registered or the key has no
        /// builders.
        /// </summary>
        public System.Linq.Expressions.Expression<Func<Envelope<TEntity>, bool>> GetEnvelopeKeyValueExpression<TEntity>(
            string keyName, string keyValue)
        {
            if (_option.Registrations.TryGetValue(typeof(TEntity), out var keyValueBuilders))
                if (keyValueBuilders.TryGetValue(keyName, out var builders) && builders.Length >= 1)
                {
                    return builders[0].GetPredicateExpression<TEntity>(keyValue);
                }
            _logger.LogError("[Custom envelope cache] Given keyName {@keyName} is not registered on entity type {@entityType}.", keyName, typeof(TEntity).Name);
            throw new StorageInternalException($"Given keyName {keyName} is not registered on entity type {typeof(TEntity).Name}.");
        }

        public Expression<Func<Envelope<TEntity>, bool>>[] GetEnvelopeKeyValueExpression<TEntity>(
            string keyName, string[] keyValues)
        {
            if (_option.Registrations.TryGetValue(typeof(TEntity), out var keyValueBuilders))
                if (keyValueBuilders.TryGetValue(keyName, out var builders) && builders.Length >= 1)
                {
                    // One value is needed per builder; builder i receives keyValues[i].
                    if (builders.Length != keyValues.Length)
                        throw new StorageInternalException("Fetch() parameter array length error");

                    return builders.Select((builder, i) => builder.GetPredicateExpression<TEntity>(keyValues[i])).ToArray();
                }
            _logger.LogError("[Custom envelope cache] Given keyName {@keyName} is not registered on entity type {@entityType}.", keyName, typeof(TEntity).Name);
            throw new StorageInternalException($"Given keyName {keyName} is not registered on entity type {typeof(TEntity).Name}.");
        }

        /// <summary>
        /// Looks up the map entry for the single value, then loads the envelope by ID without
        /// copying, then checks that the envelope still has that value.
        /// </summary>
        public bool TryGetEnvelope<TEntity>(string keyName, string keyValue, out Envelope<TEntity> envelope)
        {
            envelope = null;

            // 得到卡片 ID 并尝试访问已缓存的那个卡片
            if (TryGetEnvelopeId<TEntity>(keyName, keyValue, out string envelopeId))
                if (TryGetEnvelope(envelopeId, out Envelope<TEntity> cached, false))
                {
                    // Only the first builder is checked. A mismatch means the envelope stored
                    // under that ID no longer carries this key value, so the stale map entry is
                    // removed and the lookup fails. If the envelope itself has expired, the map
                    // entry is left in place.
                    if (_option.Registrations[typeof(TEntity)][keyName][0].FuncEqualsTo<TEntity>(cached, keyValue))
                    {
                        envelope = cached;
                        return true;
                    }
                    else
                    {
                        // 说明卡片映射记录已经被修改或失效
                        _memCache.Remove(GetEnvelopeIdMapCacheKey<TEntity>(keyName, keyValue));
                    }
                }
            return false;
        }

        public bool TryGetEnvelope<TEntity>(string keyName, string[] keyValues, out Envelope<TEntity> envelope)
        {
            envelope = null;

            if (TryGetEnvelopeId<TEntity>(keyName, keyValues, out string envelopeId))
                if (TryGetEnvelope(envelopeId, out Envelope<TEntity> cached, false))
                {
                    EnvelopeCharacterEquationBuilder[] keyDefinitions = _option.Registrations[typeof(TEntity)][keyName];
                    // When the value count does not match the builder count, the lookup fails
                    // without removing the map entry.
                    if (keyValues.Length != keyDefinitions.Length)
                        return false;

                    for (int i = 0; i < keyDefinitions.Length; i++)
                    {
                        if (!keyDefinitions[i].FuncEqualsTo<TEntity>(cached, keyValues[i]))
                        {
                            // The first component that no longer matches removes the map entry and
                            // ends the lookup.
                            _memCache.Remove(GetEnvelopeIdMapCacheKey<TEntity>(keyName, keyValues));
                            return false;
                        }
                    }
                    envelope = cached;
                    return true;
                }
            return false;
        }

        #endregion

        #region Private methods

        #region Cache Key

        /// <summary>
        /// 获取 ACL 的缓存键名，它与 envelope ID 匹配并依存于 envelope ID。
        /// </summary>
        private static string GetAclCacheKey(string envelopeId)
        {
            return "acl:" + envelopeId;
        }

        /// <summary>
        /// 获取 envelope 的缓存键名。
        /// </summary>
        private static string GetEnvelopeCacheKey(string envelopeId)
        {
            return "env:" + envelopeId;
        }

        /// <summary>
        /// 获取 envelope 的 ID 映射的缓存键名。
        /// </summary>
        private static string GetEnvelopeIdMapCacheKey<TEntity>(string key, string value)
        {
            // The key includes the type name, so equal key names and values on different entity
            // types map to separate entries.
            return $"envidmap:t:{typeof(TEntity).Name}:k:{key}:v:{value}";
        }

        /// <summary>
        /// 获取 envelope 的 ID 映射的缓存键名。
        /// </summary>
        private static string GetEnvelopeIdMapCacheKey<TEntity>(string key, string[] values)
        {
            // Values are joined with ".", so {"a.b"} and {"a","b"} give the same key. Wrong hits
            // are rejected by the FuncEqualsTo checks in TryGetEnvelope.
            return $"envidmap:t:{typeof(TEntity).Name}:k:{key}:v:{string.Join(".", values)}";
        }

        #endregion

        /// <summary>
        /// 尝试取卡片在数据库中的唯一标识。
        /// </summary>
        /// <returns>指示给定 <see cref="Envelope{TEntity}.Id"/> 是否已缓存的布尔值。</returns>
        private bool TryGetEnvelopeId<TEntity>(string keyName, string keyValue, out string envelopeId)
        {
            envelopeId = null;
            // A null or empty key name never matches.
            if (string.IsNullOrEmpty(keyName))
                return false;

            // 访问缓存中的卡片 ID
            string cacheKey = GetEnvelopeIdMapCacheKey<TEntity>(keyName, keyValue);
            if (_memCache.TryGetValue(cacheKey, out string value))
                if (!string.IsNullOrEmpty(value))
                {
                    envelopeId = value;
                    _logger.LogTrace("Envelope id map was retrieved from cache. Key is {@envelopeIdMapCacheKey}", cacheKey);
                    return true;
                }
            return false;
        }

        /// <summary>
        /// 尝试取卡片在数据库中的唯一标识。
        /// </summary>
        /// <param name="keyName">当前访问卡片的键名。</param>
        /// <param name="envelopeId">取得的卡片 ID。</param>
        private bool TryGetEnvelopeId<TEntity>(string keyName, string[] keyValues, out string envelopeId)
        {
            envelopeId = null;
            if (string.IsNullOrEmpty(keyName))
                return false;

            // 访问缓存中的卡片 ID
            string cacheKey = GetEnvelopeIdMapCacheKey<TEntity>(keyName, keyValues);
            if (_memCache.TryGetValue(cacheKey, out string value))
                if (!string.IsNullOrEmpty(value))
                {
                    envelopeId = value;
                    _logger.LogTrace("Envelope id map was retrieved from cache. Key is {@envelopeIdMapCacheKey}", cacheKey);
                    return true;
                }
            return false;
        }

        /// <summary>
        /// 设置指定卡片 ID 映射
        /// </summary>
        private void SetEnvelopeId<TEntity>(string keyName, string[] keyValues, string envelopeId)
        {
            // Without a key name or an ID there is nothing to map, so nothing is stored.
            if (string.IsNullOrEmpty(keyName) || string.IsNullOrEmpty(envelopeId))
                return;

            string cacheKey = GetEnvelopeIdMapCacheKey<TEntity>(keyName, keyValues);
            // Uses the shared ID map options with a fixed size of 32, whatever the actual ID
            // length.
            _memCache.Set(cacheKey, envelopeId, _sharedEnvelopeIdEntryOption);
            _logger.LogTrace("Envelope id map was put into cache. Key is {@key}.", cacheKey);
        }

        #endregion
    }
}
