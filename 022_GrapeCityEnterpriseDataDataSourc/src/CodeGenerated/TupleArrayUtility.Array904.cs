/*
 * Turns each input element into a row of 904 values, one from each selector in a list, and returns
 * the rows as one object array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private const int ColumnCount = 904;

        public static object[] ToArray<Tin>(IEnumerable<Tin> enumerable, List<Func<Tin, object>> list)
        {
            // The list needs at least 904 selectors, or indexing throws; extras are ignored, and
            // each output element is an object[] row.
            return enumerable.Select(r => Enumerable.Range(0, ColumnCount).Select(i => list[i](r)).ToArray()).ToArray();
        }
    }
}
