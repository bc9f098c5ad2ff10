/*
 * Keeps key-value pairs in a concurrent dictionary where each value can carry its own lifetime and
 * removal callback, and drops entries whose lifetime has run out. Each entry records when it was
 * last touched, and its expiry is that time plus its period, or never when the period is infinite.
 * A one-minute timer sweeps out expired entries and reports them with reason Expired. The timer
 * starts at once when an entry is added or a lifetime is set, and goes idle when a sweep leaves
 * the dictionary empty or Clear runs. Manual removals report reason Manual.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    /// <summary>
    /// Passed to removal callbacks so they can tell a timer sweep apart from a Remove or Clear
    /// call.
    /// </summary>
    internal enum ExpirationDictionaryRemovalReason
    {
        /// <summary>
        /// The element is manually removed from dictionary
        /// </summary>
        Manual,

        /// <summary>
        /// The time for the element has been expired
        /// </summary>
        Expired
    }

    /// <summary>
    /// Reads such as the indexer or TryGetValue never refresh an entry's LastTouch, so a lifetime
    /// runs from insertion or from the last period change, not from the last access.
    /// </summary>
    internal class ExpirationDictionary<K, V> : IDictionary<K, V>
    {
        /// <summary>
        /// Being infinite, this default means entries added without a period never expire.
        /// </summary>
        public static readonly TimeSpan DefaultExpirationPeriod = Timeout.InfiniteTimeSpan;
        /// <summary>
        /// Entries are removed only during a sweep, so an expired entry can linger up to this long
        /// past its ExpiresAt.
        /// </summary>
        public static readonly TimeSpan ExpirationCheckTimerPeriod = TimeSpan.FromMinutes(1);

        private ConcurrentDictionary<K, ExpirationElement<K, V>> _baseDictionary = new ConcurrentDictionary<K, ExpirationElement<K, V>>();
        /// <summary>
        /// The timer is created with an infinite due time, so no sweep runs until the first
        /// successful Add or SetExpiration.
        /// </summary>
        private Timer _expirationCheckTimer;

        private class ExpirationElement<T2, T3>
        {
            public T2 Key { get; }
            public T3 Value { get; set; }
            public DateTime LastTouch { get; private set; }
            /// <summary>
            /// Example: a LastTouch of 10:00 with a 5-minute period gives 10:05. An infinite period
            /// maps to DateTime.MaxValue, so IsExpired stays false.
            /// </summary>
            public DateTime ExpiresAt => this.ExpirationPeriod == Timeout.InfiniteTimeSpan ? DateTime.MaxValue : LastTouch + ExpirationPeriod;
            public bool IsExpired => DateTime.Now > ExpiresAt;
            public Action<T2, T3, ExpirationDictionaryRemovalReason> OnRemove { get; }
            public TimeSpan ExpirationPeriod { get; set; } = ExpirationDictionary<K, V>.DefaultExpirationPeriod;

            public ExpirationElement(T2 key, T3 value)
            {
                this.Key = key;
                this.Value = value;

                this.LastTouch = DateTime.Now;
            }

            public ExpirationElement(T2 key, T3 value, Action<T2, T3, ExpirationDictionaryRemovalReason> onRemove) : this(key, value)
            {
                this.OnRemove = onRemove;
            }

            public ExpirationElement(T2 key, T3 value, TimeSpan expirationPeriod) : this(key, value)
            {
                this.ExpirationPeriod = expirationPeriod;
            }

            public ExpirationElement(T2 key, T3 value, Action<T2, T3, ExpirationDictionaryRemovalReason> onRemove, TimeSpan expirationPeriod) : this(key, value, onRemove)
            {
                this.ExpirationPeriod = expirationPeriod;
            }

            /// <summary>
            /// Resets LastTouch, so the new period counts from this call rather than from
            /// insertion.
            /// </summary>
            public void ChangeExpirationPeriod(TimeSpan expirationPeriod)
            {
                LastTouch = DateTime.Now;
                ExpirationPeriod = expirationPeriod;
            }
        }

        public ExpirationDictionary()
        {
            _expirationCheckTimer = new Timer(CheckAndApplyExpiration, null, Timeout.InfiniteTimeSpan, ExpirationCheckTimerPeriod);
        }

        /// <summary>
        /// Expired entries are collected into a list before removal. The TryRemove check means an
        /// entry already taken by a concurrent Remove or Clear gets no second callback.
        /// </summary>
        private void CheckAndApplyExpiration(object state)
        {
            var expiredItems = _baseDictionary.Where(kvp => kvp.Value.IsExpired).ToList();
            foreach (var expiredItem in expiredItems)
            {
                if (_baseDictionary.TryRemove(expiredItem.Key, out var expirationElement))
                {
                    expirationElement.OnRemove?.Invoke(expiredItem.Key, expirationElement.Value, ExpirationDictionaryRemovalReason.Expired);
                }
            }

            // The timer stops only when the dictionary is empty. Otherwise it keeps firing every
            // minute, even if only never-expiring entries remain.
            if (!_baseDictionary.Any()) _expirationCheckTimer.Change(Timeout.InfiniteTimeSpan, ExpirationCheckTimerPeriod);
        }

        /// <summary>
        /// The setter replaces any existing element with one that has the infinite default period
        /// and no callback. It drops the old callback without calling it and does not start the
        /// timer. The getter throws KeyNotFoundException for a missing key.
        /// </summary>
        public V this[K key] { get => _baseDictionary[key].Value; set => _baseDictionary[key] = new ExpirationElement<K, V>(key, value); }
        public ICollection<K> Keys => _baseDictionary.Keys;
        public ICollection<V> Values => _baseDictionary.Values.Select(v => v.Value).ToList();
        public int Count => _baseDictionary.Count;
        public bool IsReadOnly => false;

        /// <summary>
        /// For a duplicate key, TryAdd fails, so the element is silently dropped and the timer is
        /// left unchanged. On success the timer fires immediately and then every minute.
        /// </summary>
        private void Add(K key, ExpirationElement<K, V> element)
        {
            if (_baseDictionary.TryAdd(key, element))
            {
                _expirationCheckTimer.Change(TimeSpan.Zero, ExpirationCheckTimerPeriod);
            }
        }

        public void Add(K key, V value) => Add(key, new ExpirationElement<K, V>(key, value));
        public void Add(K key, V value, TimeSpan expirationPeriod) => Add(key, new ExpirationElement<K, V>(key, value, expirationPeriod));
        public void Add(K key, V value, Action<K, V, ExpirationDictionaryRemovalReason> onRemove) => Add(key, new ExpirationElement<K, V>(key, value, onRemove));
        public void Add(K key, V value, Action<K, V, ExpirationDictionaryRemovalReason> onRemove, TimeSpan expirationPeriod) => Add(key, new ExpirationElement<K, V>(key, value, onRemove, expirationPeriod));
        public void Add(KeyValuePair<K, V> item) => Add(item.Key, item.Value);

        /// <summary>
        /// Throws KeyNotFoundException for an absent key. Unlike ChangeExpirationPeriodFromNow, it
        /// also triggers an immediate sweep, so a zero period removes the entry at once.
        /// </summary>
        public void SetExpiration(K key, TimeSpan expirationPeriod)
        {
            _baseDictionary[key].ChangeExpirationPeriod(expirationPeriod);
            _expirationCheckTimer.Change(TimeSpan.Zero, ExpirationCheckTimerPeriod);
        }

        /// <summary>
        /// The snapshot is taken before clearing so that callbacks still receive every removed
        /// pair. The callbacks run after the timer is stopped.
        /// </summary>
        public void Clear()
        {
            var snapshot = _baseDictionary.ToList();

            this._baseDictionary.Clear();
            _expirationCheckTimer.Change(Timeout.InfiniteTimeSpan, ExpirationCheckTimerPeriod);

            foreach (var element in snapshot)
            {
                element.Value.OnRemove?.Invoke(element.Key, element.Value.Value, ExpirationDictionaryRemovalReason.Manual);
            }
        }

        /// <summary>
        /// Both key and value must match, with values compared by the default comparer for V.
        /// </summary>
        public bool Contains(KeyValuePair<K, V> item)
        {
            return _baseDictionary.Any((kvp) => kvp.Key.Equals(item.Key) && EqualityComparer<V>.Default.Equals(kvp.Value.Value, item.Value));
        }

        public bool ContainsKey(K key) => _baseDictionary.ContainsKey(key);

        /// <summary>
        /// Writes pairs in enumeration order. If the array is too short, it throws partway through,
        /// after the earlier slots have been filled.
        /// </summary>
        public void CopyTo(KeyValuePair<K, V>[] array, int arrayIndex)
        {
            foreach (var pair in this)
            {
                array[arrayIndex++] = pair;
            }
        }

        /// <summary>
        /// Yields plain key-value pairs, leaving out the expiry data.
        /// </summary>
        public IEnumerator<KeyValuePair<K, V>> GetEnumerator() => _baseDictionary.Select((kvp) => KeyValuePair.Create(kvp.Key, kvp.Value.Value)).GetEnumerator();

        /// <summary>
        /// The callback runs only when this call actually performed the removal.
        /// </summary>
        public bool Remove(K key)
        {
            if (_baseDictionary.TryRemove(key, out var removedEntry))
            {
                removedEntry.OnRemove?.Invoke(key, removedEntry.Value, ExpirationDictionaryRemovalReason.Manual);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the key is used; the value in the pair is ignored.
        /// </summary>
        public bool Remove(KeyValuePair<K, V> item)
        {
            return Remove(item.Key);
        }

        public bool TryGetValue(K key, out V value)
        {
            var gotten = _baseDictionary.TryGetValue(key, out var valueObject);
            value = gotten ? valueObject.Value : default;
            return gotten;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Returns false rather than throwing for a missing key, and does not restart the timer. A
        /// shortened period therefore takes effect at the next scheduled sweep, if there is one.
        /// </summary>
        public bool ChangeExpirationPeriodFromNow(K key, TimeSpan expirationPeriod)
        {
            if (_baseDictionary.TryGetValue(key, out var element))
            {
                element.ChangeExpirationPeriod(expirationPeriod);
                return true;
            }

            return false;
        }
    }
}
