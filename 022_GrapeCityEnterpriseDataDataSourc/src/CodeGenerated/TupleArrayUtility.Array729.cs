/*
 * Turns each array element into a 729-slot object row, filling slot i with the result of f[i]
 * applied to that element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static object[][] Transform<Tin>(this Tin[] array, List<Func<Tin, object>> f)
        {
            return array.Select(r =>
            {
                var row = new object[729];
                // f needs at least 729 entries or indexing throws; any extra entries go unused.
                for (int i = 0; i < 729; i++)
                    row[i] = f[i](r);
                return row;
            }).ToArray();
        }
    }
}
