/*
 * Wraps an enumerator over row arrays and records, while rows are read, how many were returned and
 * which columns held null or DBNull. When a provider is given, it also folds each row's extracted
 * value into `ContextOffset` through the provider's `Accumulate`. `IsDone` is set once the source
 * is exhausted, and `Current` is the underlying row.
 */
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DatasetManager.IncrementalUpdate.Service
{
	internal class ExtendedEnumerator : IEnumerator
	{
		/// <summary>
		/// Sets the size of `NullValueStatistics` and how many leading values of each row are
		/// checked, so every row needs at least this many values.
		/// </summary>
		private readonly int _fieldCount;
		private readonly bool _shouldComputeCriteria;

		public ExtendedEnumerator(
			IEnumerable<object[]> rows, IContextValueProvider provider, int fieldCount)
		{
			Rows = rows.GetEnumerator();
			Provider = provider;
			// Decided once here: assigning `Provider` later does not switch accumulation on or
			// off.
			_shouldComputeCriteria = provider != null;
			_fieldCount = fieldCount;
			NullValueStatistics = new bool[fieldCount];
		}

		public IEnumerator<object[]> Rows { get; set; }
		public IContextValueProvider Provider { get; set; }
		public int Count { get; set; } = 0;
		public object ContextOffset { get; set; }
		public bool[] NullValueStatistics { get; set; }
		public bool IsDone { get; set; } = false;

		public object Current => Rows.Current;

		public bool MoveNext()
		{
			if (_shouldComputeCriteria)
			{
				if (Rows.MoveNext())
				{
					Count += 1;
					var crtRowValue = Provider.GetValue(Rows.Current);
					// ContextOffset starts null, so the fold must accept a null accumulated value
					// on the first row.
					ContextOffset = Provider.Accumulate(ContextOffset, crtRowValue);
					for (var i = 0; i < _fieldCount; i++)
					{
						// A flag only ever goes from false to true, so after enumeration each
						// entry tells whether that column held null or DBNull in any row read.
						if ((!NullValueStatistics[i] && Rows.Current[i] == null) || Rows.Current[i] == System.DBNull.Value)
						{
							NullValueStatistics[i] = true;
						}
					}
					return true;
				}

				IsDone = true;
				return false;
			}

			if (Rows.MoveNext())
			{
				Count += 1;
				for (var i = 0; i < _fieldCount; i++)
				{
					if ((!NullValueStatistics[i] && Rows.Current[i] == null) || Rows.Current[i] == System.DBNull.Value)
					{
						NullValueStatistics[i] = true;
					}
				}
				return true;
			}
			IsDone = true;
			return false;
		}

		public void Reset()
		{
			Count = 0;
			IsDone = false;
			ContextOffset = null;
			NullValueStatistics =  new bool[_fieldCount];
		}
	}
}
