/*
 * Builds a function that runs 1015 getters on one input row and gathers their results, in order,
 * into an object array.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;
public static partial class TupleArrayUtility
{
	public static Func<Tin, object[]> Combine1015<Tin>(List<Func<Tin, object>> getters)
	{
		return row =>
		{
			var values = new object[1015];
			// The count is fixed at 1015, so getters needs at least 1015 entries or indexing
			// throws; any extra getters are ignored.
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = getters[i](row);
			}
			return values;
		};
	}
}
