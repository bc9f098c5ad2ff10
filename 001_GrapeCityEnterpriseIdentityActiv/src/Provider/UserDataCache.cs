/*
 * Caches user data per token for a day, up to an estimated 50 MiB, sharing one UserData instance
 * among the tokens of the same user name. Each token maps to a timestamped slot, while a second
 * dictionary keeps a reference count per user. Add and Remove keep both dictionaries and the
 * running size estimate in step. Expired slots are dropped when read, and Add evicts expired or
 * oldest entries once the size limit is passed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider
{
	internal sealed class UserDataCache
	{
		[SuppressMessage("ReSharper", "ParameterHidesMember")]
		private sealed class Slot
		{
			public readonly DateTime Time;
			public readonly UserData Data;

			public Slot(UserData data)
			{
				Data = data;
				Time = DateTime.Now;
			}

			public bool IsExpired(TimeSpan expiration)
			{
				// Expiry is measured from insertion, not from the last access.
				return DateTime.Now >= Time + expiration;
			}
		}

		private readonly TimeSpan _expiration;
		private readonly int _maxSize;
		private int _currentSize;
		private readonly Dictionary<string, Slot> _byToken = new Dictionary<string, Slot>();
		/// <summary>
		/// Per user name: the number of token slots pointing at the user, and the shared data
		/// instance.
		/// </summary>
		private readonly Dictionary<string, KeyValuePair<int /* Refs */, UserData>> _recentData = new Dictionary<string, KeyValuePair<int, UserData>>();

		public UserDataCache(TimeSpan expiration, int maxSize)
		{
			_expiration = expiration;
			_maxSize = maxSize;
		}

		public UserDataCache()
			: this(TimeSpan.FromDays(1), 50 * 1024 * 1024)
		{
		}

		public int Count => _byToken.Count;

		public int Size => _currentSize;

		public UserData Get(string token)
		{
			if (string.IsNullOrEmpty(token))
				return null;
			if (!_byToken.TryGetValue(token, out var slot))
				return null;
			if (slot.IsExpired(_expiration))
			{
				Remove(token);
				return null;
			}
			return slot.Data;
		}

		public void Add(string token, UserData data)
		{
			if (string.IsNullOrEmpty(token))
				throw new ArgumentNullException(nameof(token));
			if (data == null)
				throw new ArgumentNullException(nameof(data));
			if (string.IsNullOrEmpty(data.User))
				throw new ArgumentException("User name is not specified.", nameof(data));
			// Adding a token that is already present does nothing and does not refresh its
			// timestamp.
			if (_byToken.ContainsKey(token))
				return;

			// Size is an estimate in bytes: two per token character, plus either a pointer for
			// reused data or the user name, data size and a 4-byte count, plus 8 per slot. A
			// 40-character token for a new user "bob" costs 80 + 6 + data.Size + 4 + 8.
			var size = token.Length * 2;

			// 不浪费内存，保证相同名称用户对象只保存一份。
			if (_recentData.TryGetValue(data.User, out var pair))
			{
				if (Equals(data, pair.Value))
				{
					// Equal data reuses the stored instance and costs only a reference; otherwise
					// the new data replaces the shared one.
					data = pair.Value;
					size += IntPtr.Size;
				}
				else
				{
					size += data.Size;
				}
				// 改变引用计数
				_recentData[data.User] = new KeyValuePair<int, UserData>(pair.Key + 1, data);
			}
			else
			{
				size += data.User.Length * 2;
				size += data.Size;
				size += 4;
				_recentData[data.User] = new KeyValuePair<int, UserData>(1, data);
			}
			size += 8;

			_currentSize += size;
			var slot = new Slot(data);
			_byToken.Add(token, slot);

			if (_currentSize > _maxSize)
				Cleanup();
		}

		public bool Remove(string token)
		{
			if (string.IsNullOrEmpty(token))
				return false;
			if (!_byToken.TryGetValue(token, out var slot))
				return false;

			var size = token.Length * 2;
			_byToken.Remove(token);

			// 不浪费内存，保证相同名称用户对象只保存一份。
			if (_recentData.TryGetValue(slot.Data.User, out var pair))
			{
				// Removing the last token of a user also drops the shared data and its name from
				// the size estimate.
				if (pair.Key - 1 == 0)
				{
					_recentData.Remove(slot.Data.User);
					size += pair.Value.Size;
					size += slot.Data.User.Length * 2;
					size += 4;
				}
				else
				{
					// 改变引用计数
					_recentData[slot.Data.User] = new KeyValuePair<int, UserData>(pair.Key - 1, pair.Value);
					size += IntPtr.Size;
				}
			}
			
			size += 8;
			_currentSize -= size;

			return true;
		}

		private void Cleanup()
		{
			while (_byToken.Count > 0 && _currentSize > _maxSize)
			{
				var oldest = new KeyValuePair<string, Slot>(null, null);
				foreach (var x in _byToken)
				{
					if (x.Value.IsExpired(_expiration))
					{
						Remove(x.Key);
						// Removing an entry modifies _byToken, so the scan stops at once rather
						// than continue a changed enumeration; the outer loop then scans again.
						break;
					}
					if (oldest.Value == null || x.Value.Time < oldest.Value.Time)
						oldest = x;
				}
				// If the cache is still over the limit, the oldest slot seen in the scan is
				// evicted too. Passes repeat until the size fits or the cache is empty.
				if (_currentSize > _maxSize && oldest.Value != null)
					Remove(oldest.Key);
			}
		}
	}
}
