/*
 * Calls each of the first 839 accessors on one item and collects their results, in list order,
 * into an object array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        // ReSharper disable once InconsistentNaming
        private static object[] toArray<Tin>(List<Func<Tin, object>> accessors, Tin item)
        {
            // Accessor i fills slot i; a list shorter than 839 throws ArgumentOutOfRangeException,
            // and any extra accessors are ignored.
            return Enumerable.Range(0, 839).Select(i => accessors[i](item)).ToArray();
        }
    }
}
