/*
 * Builds a converter that fills a new 995-slot object array per row by calling each column
 * function.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

public static partial class TupleArrayUtility
{
    public static Func<Tin, object?[]> ConvertToObjectArray<Tin>(IEnumerable<Func<Tin, object?>> columnValueFunctions)
    {
        // Listed once for all rows; fewer than 995 functions throws when indexed, and extras are
        // ignored.
        var f = columnValueFunctions.ToList();
        return row =>
        {
            var values = new object?[995];
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = f[i](row);
            }
            return values;
        };
    }
}
