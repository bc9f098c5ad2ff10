// The server's copy of the scheduler's ExpirationDictionary (092 keeps its own internal one),
// with the GetOrAdd and Remove(key, out value) the server calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Grapecity.Enterprise.Server.Services
{
	/// <summary>
	/// Key/value store whose entries can carry a lifetime. A timer removes expired entries and
	/// reports each removal to the entry's callback as Expired or Manual.
	/// </summary>
	public class ExpirationDictionary<K, V> : IDictionary<K, V>
	{
		private static readonly TimeSpan DefaultExpirationPeriod                   = Timeout.InfiniteTimeSpan;
		private static readonly TimeSpan DefaultExpirationCheckTimerPeriod         = TimeSpan.FromMinutes(1);
		private                 Timer    _expirationCheckTimer;

		public TimeSpan ExpirationCheckTimerPeriod { get; set; } = DefaultExpirationCheckTimerPeriod;

		private ConcurrentDictionary<K, ExpirationElement<K, V>> _baseDictionary = new ConcurrentDictionary<K, ExpirationElement<K, V>>();
		
		public ExpirationDictionary(TimeSpan? expirationCheckTimerPeriod = null)
		{
			// A null, zero, negative or infinite period leaves the one-minute default in place.
			if (expirationCheckTimerPeriod != null && expirationCheckTimerPeriod > TimeSpan.Zero && expirationCheckTimerPeriod != Timeout.InfiniteTimeSpan) {
				ExpirationCheckTimerPeriod = expirationCheckTimerPeriod.Value;
			}
			// The timer starts stopped. A later Change with a due time starts it at the stored
			// period.
			_expirationCheckTimer = new Timer(CheckAndApplyExpiration, null, Timeout.InfiniteTimeSpan, ExpirationCheckTimerPeriod);
		}

		private void CheckAndApplyExpiration(object state)
		{
			// Snapshot the expired entries first so the dictionary is not changed while it is
			// being filtered. TryRemove skips an entry removed in the meantime, so each callback
			// fires at most once.
			foreach (var expired in _baseDictionary.Where(kvp => kvp.Value.IsExpired).ToList()) {
				if (_baseDictionary.TryRemove(expired.Key, out var removed)) {
					removed.OnRemove?.Invoke(expired.Key, removed.Value, ExpirationDictionaryRemovalReason.Expired);
				}
			}

			// Timer가 더 이상 필요 없으면 조정함.
			if (_baseDictionary.Any() == false) {
				// Add with a finite lifetime or SetExpiration starts the timer again.
				_expirationCheckTimer.Change(Timeout.InfiniteTimeSpan, ExpirationCheckTimerPeriod);
			}
		}

		public V this[K key] {
			get => _baseDictionary[key].Value;
			// Setting replaces the whole entry: the lifetime becomes infinite, the callback is
			// dropped, and the old entry's callback is not called.
			set => _baseDictionary[key] = new ExpirationElement<K, V>(key, value);
		}

		public ICollection<K> Keys   => _baseDictionary.Keys;
		public ICollection<V> Values => _baseDictionary.Values.Select(v => v.Value).ToList();
		public int            Count  => _baseDictionary.Count;

		public bool IsReadOnly => false;

		private void Add(K key, ExpirationElement<K, V> element)
		{
			// A duplicate key is ignored and the existing entry is kept. The check runs at once
			// and then repeats, but only for a new entry with a finite lifetime.
			if (_baseDictionary.TryAdd(key, element) && element.ExpirationPeriod != DefaultExpirationPeriod) {
				_expirationCheckTimer.Change(TimeSpan.Zero, ExpirationCheckTimerPeriod);
			}
		}

		public void Add(K key, V value) => Add(key, new ExpirationElement<K, V>(key, value));
		
		public void Add(K key, V value, TimeSpan expirationPeriod) => Add(key, new ExpirationElement<K, V>(key, value, expirationPeriod));

		public void Add(K key, V value, Action<K, V, ExpirationDictionaryRemovalReason> onRemove) => Add(key, new ExpirationElement<K, V>(key, value, onRemove));

		public void Add(K key, V value, Action<K, V, ExpirationDictionaryRemovalReason> onRemove, TimeSpan expirationPeriod) => Add(key, new ExpirationElement<K, V>(key, value, onRemove, expirationPeriod));

		public void Add(KeyValuePair<K, V> item) => Add(item.Key, item.Value);
		
		public void SetExpiration(K key, TimeSpan expirationPeriod)
		{
			// Throws KeyNotFoundException for an unknown key. The new lifetime counts from now.
			_baseDictionary[key].ChangeExpirationPeriod(expirationPeriod);
			_expirationCheckTimer.Change(TimeSpan.Zero, ExpirationCheckTimerPeriod);
		}
		
		public void Clear()
		{
			var items = _baseDictionary.ToList();
			_baseDictionary.Clear();

			// Callbacks run only after the dictionary is emptied, each with Manual.
			_expirationCheckTimer.Change(Timeout.InfiniteTimeSpan, ExpirationCheckTimerPeriod);
			foreach (var item in items) {
				item.Value.OnRemove?.Invoke(item.Key, item.Value.Value, ExpirationDictionaryRemovalReason.Manual);
			}
		}

		public bool Contains(KeyValuePair<K, V> item)
			=> _baseDictionary.Any(kvp => kvp.Key.Equals(item.Key) && kvp.Value.Value.Equals(item.Value));

		public bool ContainsKey(K key)
			=> _baseDictionary.ContainsKey(key);

		public void CopyTo(KeyValuePair<K, V>[] array, int arrayIndex)
		{
			this.ToList().CopyTo(array, arrayIndex);
		}

		public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
		{
			return _baseDictionary
				.Select(kvp => KeyValuePair.Create(kvp.Key, kvp.Value.Value))
				.GetEnumerator();
		}

		public bool Remove(K key)
		{
			if (_baseDictionary.TryRemove(key, out var removed)) {
				removed.OnRemove?.Invoke(key, removed.Value, ExpirationDictionaryRemovalReason.Manual);
				// Stop checking once the last entry is gone.
				if (Count == 0) {
					_expirationCheckTimer.Change(Timeout.InfiniteTimeSpan, ExpirationCheckTimerPeriod);
				}
				return true;
			}
			return false;
		}

		public bool Remove(KeyValuePair<K, V> item) => Remove(item.Key);

		/// <summary>
		/// Removes the entry and hands back its value; its callback is called with Manual.
		/// </summary>
		public bool Remove(K key, out V value)
		{
			if (_baseDictionary.TryRemove(key, out var removed)) {
				value = removed.Value;
				removed.OnRemove?.Invoke(key, removed.Value, ExpirationDictionaryRemovalReason.Manual);
				if (Count == 0) {
					_expirationCheckTimer.Change(Timeout.InfiniteTimeSpan, ExpirationCheckTimerPeriod);
				}
				return true;
			}
			value = default;
			return false;
		}

		/// <summary>
		/// The value under the key; when there is none, one is made by the factory and added with
		/// the callback and lifetime given.
		/// </summary>
		public V GetOrAdd(K key, Func<K, V> valueFactory, Action<K, V, ExpirationDictionaryRemovalReason> onRemove, TimeSpan expirationPeriod)
		{
			var element = _baseDictionary.GetOrAdd(key, k => new ExpirationElement<K, V>(k, valueFactory(k), onRemove, expirationPeriod));
			if (element.ExpirationPeriod != DefaultExpirationPeriod) {
				_expirationCheckTimer.Change(TimeSpan.Zero, ExpirationCheckTimerPeriod);
			}
			return element.Value;
		}

		public bool TryGetValue(K key, out V value)
		{
			var response = _baseDictionary.TryGetValue(key, out var removed);
			value        = response ? removed.Value : default;
			return       response;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			=> _baseDictionary.GetEnumerator();

		/// <summary>
		/// 지정된 키에 대한 만료 시간을 현재 시점부터 다시 설정합니다.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="expirationPeriod"></param>
		/// <returns></returns>
		public bool ChangeExpirationPeriodFromNow(K key, TimeSpan expirationPeriod)
		{
			if (_baseDictionary.TryGetValue(key, out var removed)) {
				removed.ChangeExpirationPeriod(expirationPeriod);
				_expirationCheckTimer.Change(TimeSpan.Zero, ExpirationCheckTimerPeriod);
				return true;
			}
			return false;
		}

		// --------------------------------------------------------------------
		private class ExpirationElement<T2, T3>
		{
			public T2                                                     Key              { get; }
			public T3                                                     Value            { get; set; }
			public DateTime                                               LastTouch        { get; private set; }
			/// <summary>
			/// Example: LastTouch 10:00 with a 5-minute period expires at 10:05. An infinite period
			/// maps to DateTime.MaxValue and never expires.
			/// </summary>
			public DateTime                                               ExpiresAt        => ExpirationPeriod == Timeout.InfiniteTimeSpan ? DateTime.MaxValue : LastTouch + ExpirationPeriod;
			/// <summary>
			/// The comparison is strictly later, so an entry is still kept at exactly ExpiresAt.
			/// </summary>
			public bool                                                   IsExpired        => DateTime.Now > ExpiresAt;
			public Action<T2, T3, ExpirationDictionaryRemovalReason>      OnRemove         { get; }
			public TimeSpan                                               ExpirationPeriod { get; set; } = DefaultExpirationPeriod;

			public ExpirationElement(T2 key, T3 value)
			{
				Key       = key;
				Value     = value;
				LastTouch = DateTime.Now;
			}

			public ExpirationElement(T2 key, T3 value, Action<T2, T3, ExpirationDictionaryRemovalReason> onRemove) : this(key, value)
			{ OnRemove = onRemove; }

			public ExpirationElement(T2 key, T3 value, TimeSpan expirationPeriod) : this(key, value)
			{ ExpirationPeriod = expirationPeriod; }

			public ExpirationElement(T2 key, T3 value, Action<T2, T3, ExpirationDictionaryRemovalReason> onRemove, TimeSpan expirationPeriod) : this(key, value, onRemove)
			{ ExpirationPeriod = expirationPeriod; }

			public void ChangeExpirationPeriod(TimeSpan expirationPeriod)
			{
				// The touch time is reset, so the new period counts from this call, not from the
				// add.
				LastTouch        = DateTime.Now;
				ExpirationPeriod = expirationPeriod;
			}
		}
	}
}
