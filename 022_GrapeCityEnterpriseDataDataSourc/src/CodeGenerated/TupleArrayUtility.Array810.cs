/*
 * Turns each item into an 810-element object array by applying the matching selector to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	public static partial class TupleArrayUtility
	{
		public static IEnumerable<object[]> WrapForGC<Tin>(this IEnumerable<Tin> items, List<Func<Tin, object>> selectList)
		{
			// Runs lazily; selectList needs at least 810 entries, or enumerating throws
			// ArgumentOutOfRangeException.
			return items.Select(r => Enumerable.Range(0, 810).Select(i => selectList[i](r)).ToArray());
		}
	}
}
