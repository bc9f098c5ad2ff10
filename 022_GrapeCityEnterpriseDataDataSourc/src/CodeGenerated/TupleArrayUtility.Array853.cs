/*
 * Builds a mapper that turns one input into an 853-element object array, slot i holding the i-th
 * function's result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        public static Func<Tin, object> CreateTupleToObjectArrayMapper<Tin>(IEnumerable<Func<Tin, object>> invokes)
        {
            // Materialized once, so each call reuses this list instead of re-enumerating invokes.
            var f = invokes.ToList();

            return
                r =>
                {
                    var values = new object[853];
                    // Needs at least 853 functions or f[i] throws per call; extras are ignored.
                    for (var i = 0; i < values.Length; i++)
                    {
                        values[i] = f[i].Invoke(r);
                    }
                    return values;
                };
        }
    }
}
