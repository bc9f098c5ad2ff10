/*
 * Reads rows from a wrapped data reader on a background task into a ring of row arrays and hands
 * them out one at a time through Read. The loader advances _loaderPos and _loadRows, and Read
 * advances _readerPos and _readRows. The gap between the two counters is the number of buffered
 * rows and never exceeds cachedRows. Close and Dispose cancel the loader and wait for it before
 * the source reader is closed or the ring is returned to the pool.
 */
using Serilog;
using System;
using System.Buffers;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
namespace GrapeCity.Data.DataSource.Common.Abstraction.Wrappers
{
	public sealed class CachedReader : DbDataReader
	{
		private readonly CancellationTokenSource _cancelSource;

		private readonly Task _task;

		private readonly Action _releaseResource;

		private readonly DbDataReader _origin;

		/// <summary>
		/// Rented from the shared pool, so it may be longer than cachedRows; only the first
		/// cachedRows slots form the ring.
		/// </summary>
		private readonly object[][] _cache;

		private readonly int _cachedRows;

		private object[] _current;

		private int _readerPos;

		private int _loaderPos;

		/// <summary>
		/// Set to 1 when the loader loop ends, including after it sees cancellation; a task that
		/// faults or never starts leaves it at 0.
		/// </summary>
		private int _finishLoad;

		private int _readRows;

		private int _loadRows;

		private bool _released;
		private SpinWait _spin;

		public CachedReader(DbDataReader origin, int cachedRows, Action? onReleaseResource = null)
		{
			_releaseResource = onReleaseResource!;
			_origin = origin ?? throw new ArgumentException($"DbDataReader parameter '{nameof(origin)}' is null.", nameof(origin));
			_cachedRows = cachedRows;
			_current = new object[_origin.FieldCount];
			_cancelSource = new CancellationTokenSource();
			_cache = ArrayPool<object[]>.Shared.Rent(cachedRows);
			_task = RunLoadTask();
		}

		private Task RunLoadTask()
		{
			return Task.Run(async () =>
			{
				// With no rows the loader marks itself done at once, so the first Read returns
				// false.
				if (!_origin.HasRows)
				{
					Interlocked.Increment(ref _finishLoad);
					return;
				}
				while (!_cancelSource.Token.IsCancellationRequested && _origin.Read())
				{
					// When the ring is full (e.g. cachedRows 3, loaded 5, read 2), the loader
					// polls once a second until every buffered row has been read, not just one.
					if (_loadRows - _readRows == _cachedRows)
					{
						while (!_cancelSource.Token.IsCancellationRequested && _loadRows != _readRows)
						{
							await Task.Delay(1000);
						}
					}
					if (_cache[_loaderPos] == null)
					{
						_cache[_loaderPos] = new object[_origin.FieldCount];
					}
					_origin.GetValues(_cache[_loaderPos]);
					// Wraps after the last slot, e.g. with 3 slots the positions run 0,1,2,0,1.
					_loaderPos = _loaderPos == (_cachedRows - 1) ? 0 : _loaderPos + 1;
					Interlocked.Increment(ref _loadRows);
				}
				Interlocked.Increment(ref _finishLoad);
			}, _cancelSource.Token);
		}

		public override bool Read()
		{
			while (true)
			{
				// The data is exhausted only when the loader has finished and every loaded row has
				// been consumed.
				if (_finishLoad == 1 && _readRows == _loadRows)
				{
					return false;
				}
				if (_readRows < _loadRows)
				{
					// The row is copied out and its slot emptied; the counter goes up last, so the
					// loader sees the slot as free only after the copy.
					_cache[_readerPos].CopyTo(_current, 0);
					_cache[_readerPos].AsSpan().Clear();
					_readerPos = _readerPos == (_cachedRows - 1) ? 0 : _readerPos + 1;
					Interlocked.Increment(ref _readRows);
					return true;
				}
				// A loader that completed without setting _finishLoad failed or was cancelled
				// early; its inner exception, or a GcException, is raised here.
				if (_task.IsCompleted && Volatile.Read(ref _finishLoad) == 0)
				{
					throw _task.Exception?.InnerException ?? new GcException(GcErrorCode.E_60028).AddInfo("message", "cache reader loads task completion failed.");
				}
				_spin.SpinOnce();
			}
		}
		public override void Close()
		{
			_cancelSource.Cancel();
			try
			{
				if (!_task.IsCompleted)
				{
					_task.Wait();
				}
			}
			catch (AggregateException ex)
			{
				// Only a clean cancellation of the loader is swallowed; any other loader failure
				// is rethrown after finally closes the source reader.
				ex.Handle(delegate (Exception e)
				{
					if (e is TaskCanceledException { Task: { Status: TaskStatus.Canceled, Exception: null } })
					{
						return true;
					}
					return false;
				});
			}
			finally
			{
				_origin.Close();
			}
			ReleaseResource();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The loader is stopped before its buffer goes back to the pool.
				_cancelSource.Cancel();
				try
				{
					_task.Wait();
				}
				catch (AggregateException)
				{
					// Load failures are reported by Read or Close.
				}
				try
				{
					// The buffer is cleared on return, so the pool holds no cached row values.
					ArrayPool<object[]>.Shared.Return(_cache, true);
				}
				catch (Exception exception)
				{
					Log.Logger.Warning(exception, "Failed to return buffer to ArrayPool.");
				}
				ReleaseResource();
			}
			base.Dispose(disposing);
		}
		private void ReleaseResource()
		{
			try
			{
				// The flag runs the callback once across Close and Dispose; if the callback
				// throws, the flag stays unset and a later call tries again.
				if (!_released)
				{
					_releaseResource?.Invoke();
					_released = true;
				}
			}
			catch (Exception exception)
			{
				Log.Logger.Warning(exception, "Failed to invoke dispose callback.");
			}
		}
		public override object this[int ordinal] => _current[ordinal];

		public override object this[string name] => _current[_origin.GetOrdinal(name)];

		public override int Depth => _origin.Depth;

		public override int FieldCount => _origin.FieldCount;

		public override bool HasRows => _origin.HasRows;

		public override bool IsClosed => _origin.IsClosed;

		public override int RecordsAffected => _origin.RecordsAffected;
		public override bool GetBoolean(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override byte GetByte(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			throw new NotImplementedException();
		}

		public override char GetChar(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			throw new NotImplementedException();
		}

		public override string GetDataTypeName(int ordinal)
		{
			return _origin.GetDataTypeName(ordinal);
		}

		public override DateTime GetDateTime(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override decimal GetDecimal(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override double GetDouble(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override System.Collections.IEnumerator GetEnumerator()
		{
			return _current.GetEnumerator();
		}

		public override Type GetFieldType(int ordinal)
		{
			return _origin.GetFieldType(ordinal);
		}

		public override float GetFloat(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override Guid GetGuid(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override short GetInt16(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override int GetInt32(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override long GetInt64(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override string GetName(int ordinal)
		{
			return _origin.GetName(ordinal);
		}

		public override int GetOrdinal(string name)
		{
			return _origin.GetOrdinal(name);
		}

		public override string GetString(int ordinal)
		{
			throw new NotImplementedException();
		}

		public override object GetValue(int ordinal)
		{
			return _current[ordinal];
		}

		/// <summary>
		/// Copies the whole current row, so values must hold at least FieldCount elements or CopyTo
		/// throws.
		/// </summary>
		public override int GetValues(object[] values)
		{
			_current.CopyTo(values, 0);
			return _origin.FieldCount;
		}

		/// <summary>
		/// A null slot counts as DBNull, which is what a caller sees before the first successful
		/// Read.
		/// </summary>
		public override bool IsDBNull(int ordinal)
		{
			return _current[ordinal] == null || _current[ordinal] == DBNull.Value;
		}

		public override bool NextResult()
		{
			return false;
		}
	}
}
